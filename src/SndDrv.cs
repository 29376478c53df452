/*
 * Copies sound files out of the streaming-assets folder into a private app directory and hands
 * them to a native "SndDrv" library for table registration, memory loading and playback, through
 * one object kept across scenes. Start initialises the native library and runs a coroutine over
 * sdinstall.txt: each line copies a BGM, SE or voice file (stored as .bin, written as .ogg),
 * registers a data or wave table, or memory-loads an SE. Update then steps through a small state
 * machine. It waits until every list flag is set and the native bank-0 count matches the SE loads
 * counted here, runs SoundInstall over extra text files in the install folder, and then waits for
 * the bank count to reach the expected total. The label arrays and their counters are shared by
 * the coroutines, SoundInstall and the Get*Label accessors. The volume setters multiply a user
 * level by an app level and pass the result, curved for some groups, to the native group volume.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.InteropServices;
using System.IO;


public class SndDrv : MonoBehaviour {

    /// <summary>
    /// Capacities set once in Awake (5000, 5000, 50000, 500) that size the label arrays; nothing
    /// grows the arrays, so each matching counter must stay below its capacity.
    /// </summary>
    private int bgm_max;   // BGM最大数
    private int se_max;    // SE最大数
    private int voice_max; // ボイス最大数
    private int install_max; // インストール最大数

    /// <summary>
    /// Each counter is both the next free slot in its sddata_* array and the count reported by
    /// GetBgmNum, GetSeNum or GetVoiceNum; the counters only increase.
    /// </summary>
    private int bgm_idx;    // BGM登録数
    private int se_idx;     // SE登録数
    /// <summary>
    /// Counts SdMemLoadBank requests made while walking the SE lists; SndInitInternalComplete
    /// treats SE loading as finished only when the native bank-0 count equals this value.
    /// </summary>
    private int se_load_idx; // SEロード数
    private int voice_idx;  // ボイス登録数
    private int install_idx;  // インストール登録数

    /// <summary>
    /// Second-to-last segment of persistentDataPath, taken in Awake and used to build
    /// dataDirectory.
    /// </summary>
    private string bi;  // 識別子

    /// <summary>
    /// Ends in "/", so labels are appended directly: label "a" becomes dataPathOut + "a.ogg".
    /// </summary>
    private string dataPathOut;

    private string dataDirectory;
    private string dataDirectorySound;

    /// <summary>
    /// Update's stage: 0 waits for the internal lists, 1 runs SoundInstall, 2 waits for the bank
    /// count, 3 is complete; init_install_num holds the bank count stage 2 waits for.
    /// </summary>
    private int init_install_flag;
    private int init_install_num;

    /// <summary>
    /// The plain *_vol fields are user levels and app_*_vol are a second factor; the level sent to
    /// the driver is their product over 100, and both default to 100 in Awake.
    /// </summary>
    private int se_vol;
    private int bgm_vol;
    private int voice_vol;
    private int master_vol;
    private int app_se_vol;
    private int app_bgm_vol;
    private int app_voice_vol;    

    /// <summary>
    /// 0/1 flags raised by the coroutines when a list or table has been processed; android_init
    /// latches once SndInitInternalComplete has succeeded.
    /// </summary>
    private int voice_all_list_init;
    private int android_init;
    private int sddata_init;
    private int wvdata_init;
    private int bgm_list_init;
    private int se_list_init;
    private int voice_list_init;

    /// <summary>
    /// Label tables filled in file order, indexed by the matching *_idx counter; sddata_install
    /// holds the full paths of install files already read.
    /// </summary>
    private string[] sddata_bgm;
    private string[] sddata_se;
    private string[] sddata_voice;
    private string[] sddata_install;

    // シングルトンインスタンス
    private static SndDrv instance;

    /// <summary>
    /// Native entry points. In the calls made here, the At functions use player index 0 for BGM and
    /// 1 for voice, and group numbers are 0 for BGM, 1 for SE and 2 for voice.
    /// </summary>
    [DllImport("SndDrv")]
    private static extern int SndInit(int mode);
    [DllImport("SndDrv")]
    private static extern int SndQuit();
    [DllImport("SndDrv")]
    private static extern int SdStrStartPrm(int mp_idx, string path, string vari,
        int msec, int vol, int pan, int loop, int grp, int ctl, int duc);
    [DllImport("SndDrv")]
    private static extern int SdStrStatus();	/* 追加 */
    [DllImport("SndDrv")]
    private static extern void SdStrStopPrm(int mp_idx, int ms);

    [DllImport("SndDrv")]
    private static extern int SdMemStartPrm(int sp_idx, string path, string vari,
        int msec, int vol, int pan, int loop, int grp, int ctl, int duc, int pitch);
    [DllImport("SndDrv")]
    private static extern void SdMemStopPrm(int sp_idx, int str_id, int msec);

    [DllImport("SndDrv")]
    private static extern int SdAtStartPrm(int at_idx, string path, string vari,
        int msec, int vol, int pan, int loop, int grp, int ctl,
        int duc, int proc, int addr_idx, int ls, int le, int ln, int total_byte, string pack_path, int pack_idx);
    [DllImport("SndDrv")]
    private static extern void SdAtStopPrm(int at_idx, int msec);

    [DllImport("SndDrv")]
    private static extern void SdMemStopPrmAll(int fade);
    [DllImport("SndDrv")]
    private static extern void SdMemStopPrmPath(string path, int fade);

    [DllImport("SndDrv")]
    private static extern int SdDataParam(string path);
    [DllImport("SndDrv")]
    private static extern int SdWaveParam(string path);
    [DllImport("SndDrv")]
    private static extern int SdSetGrpVol(int grp, int volume);
    [DllImport("SndDrv")]
    private static extern int SdSetGrpVolMute(int grp, int on_off);
    [DllImport("SndDrv")]
    private static extern void SdAtPause(int at_idx, int on_off);
    [DllImport("SndDrv")]
    private static extern void SdPause(int on_off);
    [DllImport("SndDrv")]
    private static extern void SdAtSetPan(int at_idx, int pan);
    [DllImport("SndDrv")]
    private static extern int SdAtHandleStatus(int at_idx);
    [DllImport("SndDrv")]
    private static extern void SdSetMasterVolume(int volume);
    [DllImport("SndDrv")]
    private static extern int SdMemLoadBank(int bank, string path);
    [DllImport("SndDrv")]
    private static extern int SdMemUnLoadBank(int bank, string path);
    [DllImport("SndDrv")]
    private static extern int SdMemUnLoadBankAll(int bank);
    [DllImport("SndDrv")]
    private static extern int SdMemLoadBankCnt(int mp_idx);
    [DllImport("SndDrv")]
    private static extern void SdMemLoadBankCntClear(int mp_idx);

    /// <summary>
    /// Returns 1 only after CreateDataBin2OggAll has walked its entire list, and 0 before that.
    /// </summary>
    public int VoiceAllCheck()
    {
        return voice_all_list_init;
    }

    /// <summary>
    /// Copies the list file "name" from filePath to outPath, then reads the list back and copies
    /// each voice it names from the downloadv folder. With flag 0 the list is copied only when it
    /// is absent from dataPathOut; any other flag always overwrites it.
    /// </summary>
    IEnumerator CreateDataBin2OggAll(string filePath, string name, string outPath, int flag)
    {
        if (flag == 0)
        {
            if (System.IO.File.Exists(dataPathOut + name) == false)
            {
                // Yielding the WWW suspends the coroutine until the read completes, then the whole
                // byte array is written in one call, replacing any existing file
                // (FileMode.Create).
                WWW wwwData = new WWW(filePath + name);
                // ダウンロードされるまで待機
                yield return wwwData;

                byte[] DataArray = wwwData.bytes;

                FileStream DataFs = new FileStream(outPath + name,
                                                    FileMode.Create, FileAccess.Write);
                DataFs.Write(DataArray, 0, DataArray.Length);
                DataFs.Close();
            }
        }
        else
        {
            WWW wwwData = new WWW(filePath + name);

            // ダウンロードされるまで待機
            yield return wwwData;

            byte[] DataArray = wwwData.bytes;

            FileStream DataFs = new FileStream(outPath + name,
                                                FileMode.Create, FileAccess.Write);
            DataFs.Write(DataArray, 0, DataArray.Length);
            DataFs.Close();
        }

        // 全ボイスダウンロード   
        FileInfo fi = new FileInfo(dataPathOut + name);
        StreamReader sr = new StreamReader(fi.OpenRead());
        // Peek returns -1 at end of stream, so each pass consumes exactly one line.
        while (sr.Peek() != -1)
        {
            int idx = 0;
            string load_flag = "I";
            // First field is the file name and second the load flag; extra fields are ignored, and
            // a one-field line keeps the default "I" and is copied.
            string[] data_array = sr.ReadLine().Split(',');
            string load_name = string.Empty;
            foreach (string val in data_array)
            {
                if (idx == 0)
                {
                    load_name = val;
                }
                else if (idx == 1) //ロードフラグ
                {
                    load_flag = val;
                }

                idx++;
            }
            if (load_flag == "D")  // ロードフラグがDならロードしない。
            {

            }
            else
            {
                // Existing .ogg files are skipped, so re-running the coroutine only fills in
                // missing voices.
                if (System.IO.File.Exists(dataPathOut + load_name + ".ogg") == true)
                {
                    continue;
                }
                WWW wwwDataVOICE = new WWW(Application.streamingAssetsPath + "/sound_android/downloadv/" + load_name + ".bin");

                // ダウンロードされるまで待機
                yield return wwwDataVOICE;

                // A zero-length read writes no file, so the existence check above will try that
                // voice again on a later run.
                if (wwwDataVOICE.size > 0)
                {
                    byte[] DataArrayVOICE = wwwDataVOICE.bytes;

                    FileStream DataFsVOICE = new FileStream(dataPathOut + load_name + ".ogg",
                                                            FileMode.Create, FileAccess.Write);
                    DataFsVOICE.Write(DataArrayVOICE, 0, DataArrayVOICE.Length);
                    DataFsVOICE.Close();
                    DataFsVOICE.Dispose();
                }
                wwwDataVOICE.Dispose();
            }
        }
        sr.Close();
        voice_all_list_init = 1;
    }

    /// <summary>
    /// Copies a single name.bin from filePath to outPath as name.ogg. With flag 0 it stops early
    /// when dataPathOut already has the .ogg; any other flag always overwrites it.
    /// </summary>
    IEnumerator CreateDataBin2Ogg(string filePath, string name, string outPath, int flag)
    {
        if (flag == 0)
        {
            if (System.IO.File.Exists(dataPathOut + name + ".ogg") == true) yield break;

            WWW wwwData = new WWW(filePath + name + ".bin");

            // ダウンロードされるまで待機
            yield return wwwData;

            byte[] DataArray = wwwData.bytes;

            FileStream DataFs = new FileStream(outPath + name + ".ogg",
                                                FileMode.Create, FileAccess.Write);
            DataFs.Write(DataArray, 0, DataArray.Length);
            DataFs.Close();

        }
        else
        {
            WWW wwwData = new WWW(filePath + name + ".bin");

            // ダウンロードされるまで待機
            yield return wwwData;

            byte[] DataArray = wwwData.bytes;

            FileStream DataFs = new FileStream(outPath + name + ".ogg",
                                                FileMode.Create, FileAccess.Write);
            DataFs.Write(DataArray, 0, DataArray.Length);
            DataFs.Close();
        }
    }

    /// <summary>
    /// Copies a system file, then acts on it according to its exact name. With overwrite_flag 1 the
    /// copy always happens; otherwise only when outPath lacks the file. Any name other than the six
    /// checked below is only copied.
    /// </summary>
    IEnumerator CreateDataSys(string filePath, string name, string outPath, int overwrite_flag)
    {
        if (overwrite_flag == 1)
        {
            WWW wwwData = new WWW(filePath + name);

            // ダウンロードされるまで待機
            yield return wwwData;

            byte[] DataArray = wwwData.bytes;

            FileStream DataFs = new FileStream(outPath + name,
                                                FileMode.Create, FileAccess.Write);
            DataFs.Write(DataArray, 0, DataArray.Length);
            DataFs.Close();
        }
        else
        {
            if (System.IO.File.Exists(outPath + name) == false)
            {
                WWW wwwData = new WWW(filePath + name);

                // ダウンロードされるまで待機
                yield return wwwData;

                byte[] DataArray = wwwData.bytes;

                FileStream DataFs = new FileStream(outPath + name,
                                                    FileMode.Create, FileAccess.Write);
                DataFs.Write(DataArray, 0, DataArray.Length);
                DataFs.Close();
            }
        }

        // For bgmlist.txt, every line claims a BGM slot, and the file is copied only for lines not
        // flagged "D" and not already present.
        if (name.CompareTo("bgmlist.txt") == 0)
        {
            // 使ってるのを一括ダウンロード
            FileInfo fi = new FileInfo(dataPathOut + name);
            StreamReader sr = new StreamReader(fi.OpenRead());
            while (sr.Peek() != -1)
            {
                int idx = 0;
                string load_flag = "I";
                string[] data_array = sr.ReadLine().Split(',');
                foreach (string val in data_array)
                {
                    if (idx == 0)
                    {
                        // The label is stored before the flag is read, so a "D" line still
                        // occupies a slot and is counted at the bottom of the loop; its name stays
                        // listed even though no file is copied.
                        sddata_bgm[bgm_idx] = val;
                    }
                    else if (idx == 1)
                    {
                        load_flag = val;
                    }

                    idx++;
                }
                if (load_flag == "D")
                {

                }
                else
                {
                    // The continue skips the increment at the bottom of the loop, so the counter
                    // is advanced here to keep slot and count in step.
                    if (System.IO.File.Exists(dataPathOut + sddata_bgm[bgm_idx] + ".ogg") == true)
                    {
                        bgm_idx++;
                        continue;
                    }

                    WWW wwwDataBGM = new WWW(Application.streamingAssetsPath + "/sound_android/bgm/" + sddata_bgm[bgm_idx] + ".bin");

                    // ダウンロードされるまで待機
                    yield return wwwDataBGM;

                    if (wwwDataBGM.size > 0)
                    {
                        byte[] DataArrayBGM = wwwDataBGM.bytes;

                        FileStream DataFsBGM = new FileStream(dataPathOut + sddata_bgm[bgm_idx] + ".ogg",
                                                                FileMode.Create, FileAccess.Write);
                        DataFsBGM.Write(DataArrayBGM, 0, DataArrayBGM.Length);
                        DataFsBGM.Close();
                        DataFsBGM.Dispose();
                    }
                    wwwDataBGM.Dispose();
                }
                bgm_idx++;
            }
            sr.Close();
            bgm_list_init = 1;
        }

        // The SE list differs from BGM: a file that already exists is not skipped, because every
        // non-"D" entry must still be memory-loaded.
        if (name.CompareTo("selist.txt") == 0)
        {
            // 使ってるのを一括ダウンロード
            FileInfo fi = new FileInfo(dataPathOut + name);
            StreamReader sr = new StreamReader(fi.OpenRead());
            while (sr.Peek() != -1)
            {
                int idx = 0;
                string load_flag = "I";
                string[] data_array = sr.ReadLine().Split(',');
                foreach (string val in data_array)
                {
                    if (idx == 0)
                    {
                        sddata_se[se_idx] = val;
                    }
                    else if (idx == 1)
                    {
                        load_flag = val;
                    }

                    idx++;
                }
                if (load_flag == "D")
                {

                }
                else
                {
                    if (System.IO.File.Exists(dataPathOut + sddata_se[se_idx] + ".ogg") == false)
                    {
                        WWW wwwDataSE = new WWW(Application.streamingAssetsPath + "/sound_android/se/" + sddata_se[se_idx] + ".bin");

                        // ダウンロードされるまで待機
                        yield return wwwDataSE;

                        if (wwwDataSE.size > 0)
                        {
                            byte[] DataArraySE = wwwDataSE.bytes;

                            FileStream DataFsSE = new FileStream(dataPathOut + sddata_se[se_idx] + ".ogg",
                                                                 FileMode.Create, FileAccess.Write);
                            DataFsSE.Write(DataArraySE, 0, DataArraySE.Length);
                            DataFsSE.Close();
                            DataFsSE.Dispose();
                        }
                        wwwDataSE.Dispose();
                    }
                    // Memory-loads into bank 0 whether the file was just copied or already
                    // present; each call is counted so the native bank count can be checked
                    // against it later.
                    SdMemLoadBank(0, dataPathOut + sddata_se[se_idx] + ".ogg");
                    se_load_idx++;
                }

                se_idx++;
            }
            sr.Close();
            se_list_init = 1;
        }

        // The voice list follows the BGM pattern: every line takes a slot, and "D" lines are
        // listed but not copied.
        if (name.CompareTo("voicelist.txt") == 0)
        {
            // 使ってるのを一括ダウンロード
            FileInfo fi = new FileInfo(dataPathOut + name);
            StreamReader sr = new StreamReader(fi.OpenRead());
            while (sr.Peek() != -1)
            {
                int idx = 0;
                string load_flag = "I";
                string[] data_array = sr.ReadLine().Split(',');
                foreach (string val in data_array)
                {
                    if (idx == 0)
                    {
                        sddata_voice[voice_idx] = val;
                    }
                    else if (idx == 1) //ロードフラグ
                    {
                        load_flag = val;
                    }

                    idx++;
                }
                if (load_flag == "D")  // ロードフラグがDならロードしない。
                {

                }
                else
                {
                    if (System.IO.File.Exists(dataPathOut + sddata_voice[voice_idx] + ".ogg") == true)
                    {
                        voice_idx++;
                        continue;
                    }
                    WWW wwwDataVOICE = new WWW(Application.streamingAssetsPath + "/sound_android/voice/" + sddata_voice[voice_idx] + ".bin");

                    // ダウンロードされるまで待機
                    yield return wwwDataVOICE;

                    if (wwwDataVOICE.size > 0)
                    {
                        byte[] DataArrayVOICE = wwwDataVOICE.bytes;

                        FileStream DataFsVOICE = new FileStream(dataPathOut + sddata_voice[voice_idx] + ".ogg",
                                                                FileMode.Create, FileAccess.Write);
                        DataFsVOICE.Write(DataArrayVOICE, 0, DataArrayVOICE.Length);
                        DataFsVOICE.Close();
                        DataFsVOICE.Dispose();
                    }
                    wwwDataVOICE.Dispose();
                }
                voice_idx++;
            }
            sr.Close();
            voice_list_init = 1;
        }

        if (name.CompareTo("sddata.csv") == 0)
        {
            // Registers the data table with the native driver; the return value is only logged,
            // and the flag is raised regardless of it.
            int ret = SdDataParam(dataPathOut + name);
            Debug.Log("SdDataParam:" + ret);
            sddata_init = 1;
        }
        if (name.CompareTo("wvdata.csv") == 0)
        {
            int ret = SdWaveParam(dataPathOut + name);
            Debug.Log("SdWaveParam:" + ret);
            wvdata_init = 1;

        }
        // For sdinstall.txt, each line is a name plus a type letter: V voice, B BGM, S SE, D data
        // table, W wave table. The flag defaults to empty, so one-field lines and unknown letters
        // do nothing and take no slot.
        if (name.CompareTo("sdinstall.txt") == 0)
        {
            // 使ってるのを一括ダウンロード
            FileInfo fi = new FileInfo(dataPathOut + name);
            StreamReader sr = new StreamReader(fi.OpenRead());
            while (sr.Peek() != -1)
            {
                int idx = 0;
                string load_flag = string.Empty;
                string load_name = string.Empty;
                string[] data_array = sr.ReadLine().Split(',');
                foreach (string val in data_array)
                {
                    if (idx == 0)
                    {
                        load_name = val;
                    }
                    else if (idx == 1)
                    {
                        load_flag = val;
                    }

                    idx++;
                }
                if (load_flag == "V")
                {
                    // Unlike the separate list files, only lines with a recognised letter consume
                    // a voice, BGM or SE slot here.
                    sddata_voice[voice_idx] = load_name;
                    if (System.IO.File.Exists(dataPathOut + sddata_voice[voice_idx] + ".ogg") == true)
                    {
                        voice_idx++;
                        continue;
                    }

                    WWW wwwDataVOICE = new WWW(Application.streamingAssetsPath + "/sound_android/voice/" + sddata_voice[voice_idx] + ".bin");

                    // ダウンロードされるまで待機
                    yield return wwwDataVOICE;

                    if (wwwDataVOICE.size > 0)
                    {
                        byte[] DataArrayVOICE = wwwDataVOICE.bytes;

                        FileStream DataFsVOICE = new FileStream(dataPathOut + sddata_voice[voice_idx] + ".ogg",
                                                                FileMode.Create, FileAccess.Write);
                        DataFsVOICE.Write(DataArrayVOICE, 0, DataArrayVOICE.Length);
                        DataFsVOICE.Close();
                        DataFsVOICE.Dispose();
                    }
                    wwwDataVOICE.Dispose();

                    voice_idx++;
                } else if (load_flag == "B")
                {
                    sddata_bgm[bgm_idx] = load_name;
                    if (System.IO.File.Exists(dataPathOut + sddata_bgm[bgm_idx] + ".ogg") == true)
                    {
                        bgm_idx++;
                        continue;
                    }

                    WWW wwwDataBGM = new WWW(Application.streamingAssetsPath + "/sound_android/bgm/" + sddata_bgm[bgm_idx] + ".bin");

                    // ダウンロードされるまで待機
                    yield return wwwDataBGM;

                    if (wwwDataBGM.size > 0)
                    {
                        byte[] DataArrayBGM = wwwDataBGM.bytes;

                        FileStream DataFsBGM = new FileStream(dataPathOut + sddata_bgm[bgm_idx] + ".ogg",
                                                                FileMode.Create, FileAccess.Write);
                        DataFsBGM.Write(DataArrayBGM, 0, DataArrayBGM.Length);
                        DataFsBGM.Close();
                        DataFsBGM.Dispose();
                    }
                    wwwDataBGM.Dispose();

                    bgm_idx++;
                } else if (load_flag == "S")
                {
                    sddata_se[se_idx] = load_name;
                    // As in selist.txt, an existing SE file is not skipped; it is still loaded
                    // into bank 0 and counted in se_load_idx.
                    if (System.IO.File.Exists(dataPathOut + sddata_se[se_idx] + ".ogg") == false)
                    {
                        WWW wwwDataSE = new WWW(Application.streamingAssetsPath + "/sound_android/se/" + sddata_se[se_idx] + ".bin");

                        // ダウンロードされるまで待機
                        yield return wwwDataSE;

                        if (wwwDataSE.size > 0)
                        {
                            byte[] DataArraySE = wwwDataSE.bytes;

                            FileStream DataFsSE = new FileStream(dataPathOut + sddata_se[se_idx] + ".ogg",
                                                                 FileMode.Create, FileAccess.Write);
                            DataFsSE.Write(DataArraySE, 0, DataArraySE.Length);
                            DataFsSE.Close();
                            DataFsSE.Dispose();
                        }
                        wwwDataSE.Dispose();
                    }

                    SdMemLoadBank(0, dataPathOut + sddata_se[se_idx] + ".ogg");
                    se_load_idx++;

                    se_idx++;
                } else if (load_flag == "D")
                {
                    // Table files are always re-copied from the sys folder, overwriting the local
                    // copy, before registration.
                    WWW wwwData = new WWW(Application.streamingAssetsPath + "/sound_android/sys/" + load_name);
                    yield return wwwData;

                    byte[] DataArray = wwwData.bytes;

                    FileStream DataFs = new FileStream(dataPathOut + load_name,
                                                        FileMode.Create, FileAccess.Write);
                    DataFs.Write(DataArray, 0, DataArray.Length);
                    DataFs.Close();

                    int ret = SdDataParam(dataPathOut + load_name);
                    Debug.Log("SdDataParam:" + ret);
                } else if (load_flag == "W")
                {
                    WWW wwwData = new WWW(Application.streamingAssetsPath + "/sound_android/sys/" + load_name);
                    yield return wwwData;

                    byte[] DataArray = wwwData.bytes;

                    FileStream DataFs = new FileStream(dataPathOut + load_name,
                                                        FileMode.Create, FileAccess.Write);
                    DataFs.Write(DataArray, 0, DataArray.Length);
                    DataFs.Close();

                    int ret = SdWaveParam(dataPathOut + load_name);
                    Debug.Log("SdWaveParam:" + ret);
                }
            }
            sr.Close();
            // Raises all five flags at once, so SndInitInternalComplete can pass even though the
            // separate list files were never read.
            bgm_list_init = 1;
            se_list_init = 1;
            voice_list_init = 1;
            sddata_init = 1;
            wvdata_init = 1;
        }
    }
    /// <summary>
    /// Scans install/ for .txt files and reads each one not already recorded in sddata_install, so
    /// repeated calls only handle newly added files. D and W lines register tables from
    /// dataPathOut; B and V lines only append labels, without copying or loading. S and other
    /// letters are ignored. ret is never changed, so this always returns 0.
    /// </summary>
    public int SoundInstall()
    {
        int ret = 0;
        string[] fs = Directory.GetFiles(dataPathOut + "install/", "*.txt");
       for ( int i = 0; i < fs.Length; i++)
        {
            int flag = 0;
            // Linear search over full paths recorded earlier; a file seen before is not read
            // again.
            for ( int j=0; j<install_idx; j++)
            {
                if ( fs[i].CompareTo(sddata_install[j]) == 0 )
                {
                    flag = 1;
                    break;
                }
            }
            if (flag == 1)  continue;

            sddata_install[install_idx] = fs[i];
            install_idx++;

            FileInfo fi = new FileInfo(fs[i]);
            StreamReader sr = new StreamReader(fi.OpenRead());
            while (sr.Peek() != -1)
            {
                int idx = 0;
                // The "X" default sends one-field lines to the empty else branch, so they are
                // ignored.
                string load_flag = "X";
                string load_name = string.Empty;
                string[] data_array = sr.ReadLine().Split(',');
                foreach (string val in data_array)
                {
                    if (idx == 0) // ファイル名
                    {
                        load_name = val;
                    }
                    else if (idx == 1) // フラグ
                    {
                        load_flag = val;
                    }

                    idx++;
                }
                if (load_flag == "D") // data(psd)は登録のみ
                {
                    // Names are resolved against dataPathOut, not install/, so the table file must
                    // already sit in the sound directory.
                    SdDataParam(dataPathOut + load_name);
                }
                else if (load_flag == "W") // wvdataは登録のみ
                {
                    SdWaveParam(dataPathOut + load_name);
                }
                else if (load_flag == "B")
                {
                    sddata_bgm[bgm_idx] = load_name;
                    bgm_idx++;

                }
                else if (load_flag == "V")
                {
                    sddata_voice[voice_idx] = load_name;
                    voice_idx++;
                }
                else
                {

                }
            }
        }
        return ret;
    }
    /// <summary>
    /// Logs every file in install/ and returns how many there are; Directory.GetFiles throws if the
    /// folder is missing, which Awake prevents by creating it.
    /// </summary>
    public int FileCheck()
    {
        string[] fs = Directory.GetFiles(dataPathOut + "install/", "*.*");
        Debug.Log("FileCheck fs.Length=" + fs.Length);
        for ( int i=0; i<fs.Length; i++)
        {
            Debug.Log("FileCheck[" + i + "]=" + fs[i]);
        }
        return fs.Length;
    }

    /// <summary>
    /// Logs and counts the immediate subdirectories of dataPathOut.
    /// </summary>
    public int DirectoryCheck()
    {
        string[] fs = Directory.GetDirectories(dataPathOut, "*");
        Debug.Log("DirectoryCheck fs.Length=" + fs.Length);
        for (int i = 0; i < fs.Length; i++)
        {
            Debug.Log("DirectoryCheck[" + i + "]=" + fs[i]);
        }
        return fs.Length;
    }

    /// <summary>
    /// True only once Update has reached its final stage.
    /// </summary>
    private int SndInitInstallComplete() {
        if (init_install_flag == 3) return 1;
        return 0;
    }

    /// <summary>
    /// Latched check: after one success, android_init short-circuits later calls, so later MemLoad
    /// or MemUnload calls that change the bank count cannot reset it. Example: three non-"D" SE
    /// lines make se_load_idx 3, and this returns 1 only when SdMemLoadBankCnt(0) also reports 3.
    /// </summary>
    private int SndInitInternalComplete()
    {
        if (android_init == 1) return 1;

        if (sddata_init == 0) return 0;
        if (wvdata_init == 0) return 0;
        if (bgm_list_init == 0) return 0;
        if (se_list_init == 0) return 0;
        if (voice_list_init == 0) return 0;

        int memCnt = SdMemLoadBankCnt(0);
        if (memCnt != se_load_idx) return 0;

        android_init = 1;
        return 1;
    }

    /// <summary>
    /// Returns 1 only when both the internal list stage and the install stage have finished;
    /// callers are expected to poll it until then.
    /// </summary>
    public int SndInitComplete()
    {
        int ret;
        ret = SndInitInternalComplete();
        if (ret == 0) return 0;
        ret = SndInitInstallComplete();
        if (ret == 0) return 0;
        return 1;
    }

    /// <summary>
    /// Keeps the first instance alive across scene loads and destroys later copies, so the shared
    /// counters and arrays are set up only once.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;

            DontDestroyOnLoad(gameObject);

            voice_all_list_init = 0;
            init_install_flag = 0;
            init_install_num = 0;
            android_init = 0;
            sddata_init = 0;
            wvdata_init = 0;
            bgm_list_init = 0;
            se_list_init = 0;
            voice_list_init = 0;
            bgm_idx = 0;
            se_idx = 0;
            se_load_idx = 0;
            voice_idx = 0;
            install_idx = 0;
            bgm_max = 5000;
            se_max = 5000;
            voice_max = 50000;
            install_max = 500;
            sddata_bgm = new string[bgm_max];
            sddata_se = new string[se_max];
            sddata_voice = new string[voice_max];
            sddata_install = new string[install_max];

            // Example: "/x/y/pkg.name/files" splits into segments whose second-to-last is
            // "pkg.name", giving dataDirectory "/data/data/pkg.name/files".
            string path = Application.persistentDataPath;
            // パスを / で分割する
            string[] pre = path.Split('/');
            bi = pre[pre.Length - 2];

            /* for Android */
            dataDirectory = @"/data/data/" + bi + "/files";
            dataDirectorySound = dataDirectory + @"/sound";
            dataPathOut = dataDirectorySound + @"/";

            // Creates the directory chain parent first. The install folder must exist before
            // SoundInstall and FileCheck list it, and the sound folder before any copy writes into
            // it.
            if (Directory.Exists(@"" + dataDirectory) == false)
            {
                // フォルダ作成。
                Directory.CreateDirectory(@"" + dataDirectory);
            }
            if (Directory.Exists(@"" + dataDirectorySound) == false)
            {
                // フォルダ作成。
                Directory.CreateDirectory(@"" + dataDirectorySound);
            }
            if (Directory.Exists(@"" + dataDirectorySound + "/install") == false)
            {
                // フォルダ作成。
                Directory.CreateDirectory(@"" + dataDirectorySound + "/install");
            }

            // With both factors at 100, the first Set* call sends vol unchanged, before any curve.
            se_vol = 100;
            bgm_vol = 100;
            voice_vol = 100;

            app_se_vol = 100;
            app_bgm_vol = 100;
            app_voice_vol = 100;

            master_vol = 100;
        }
        else
        {
            Destroy(gameObject);
        }
    }
    // Use this for initialization
    void Start()
    {
        // The driver is initialised before the coroutine starts, because the SE entries call
        // SdMemLoadBank while the list is being walked.
        SndInit(0);

        // Only sdinstall.txt is processed at startup, with overwrite 1, so the install list is
        // refreshed from the streaming assets on every launch.
        StartCoroutine(CreateDataSys(Application.streamingAssetsPath + "/sound_android/sys/", "sdinstall.txt", dataPathOut, 1));
    }

    void OnApplicationQuit()
    {
        SndQuit();
    }

    /// <summary>
    /// Advances at most one stage per frame. Example: if the bank count is 120 when stage 1 runs,
    /// init_install_num becomes 120 + 0, because SoundInstall returns 0, and stage 2 finishes on
    /// the first frame that MemLoadCnt again returns 120.
    /// </summary>
    private void Update()
    {
        if (init_install_flag == 0)
        {
            int ret = SndInitInternalComplete();
            if (ret == 1)
            {
                init_install_flag = 1;
            }
        }
        else if (init_install_flag == 1)
        {
            init_install_num = MemLoadCnt();
            init_install_num += SoundInstall();

            init_install_flag = 2;
        }
        else if (init_install_flag == 2)
        {
            int total = MemLoadCnt();
            if (init_install_num == total)
            {
                init_install_flag = 3;
            }
        }
    }

    /// <summary>
    /// Pauses all native playback when the application is paused and resumes it on return.
    /// </summary>
    private void OnApplicationPause(bool on)
	{
		if (on) {
			SdPause (1);
		} else {
			SdPause (0);
		}
	}

    /// <summary>
    /// Starts a memory-loaded SE on player 0 in group 1 and returns the native id that SeStop
    /// needs; the -1 arguments are passed through to the driver as given.
    /// </summary>
    public int SePlay(string label)
    {
        int se_id;

        se_id = SdMemStartPrm(0, dataPathOut + label + ".ogg", string.Empty, -1, -1, -1, -1, 1, -1, -1, -1);

        return se_id;
    }

    /// <summary>
    /// Stops one SE by the id from SePlay, passing ms to the driver's fade argument.
    /// </summary>
    public void SeStop(int id, int ms)
    {
        SdMemStopPrm(0, id, ms);
    }

    public void SeStopAll(int ms)
    {
        SdMemStopPrmAll(ms);
    }

    /// <summary>
    /// Streams a voice on player 1 in group 2 with fixed values 80 and 50 in the volume and pan
    /// slots and 0 for loop; the return value is discarded, so voices are addressed only by player
    /// index.
    /// </summary>
    public void VoicePlay(string label)
    {
        SdAtStartPrm(1, dataPathOut + label + ".ogg", string.Empty, 0, 80, 50, 0, 2, 0, 0, 1, -1, -1, -1, -1, -1, string.Empty, -1);
    }

    public void VoiceStop(int ms)
    {
        SdAtStopPrm(1, ms);
    }

    /// <summary>
    /// Streams BGM on player 0 in group 0; a new call reuses the same player index.
    /// </summary>
    public void BgmPlay(string label)
    {
        SdAtStartPrm(0, dataPathOut + label + ".ogg", string.Empty, -1, -1, -1, -1, 0, -1, -1, 1, -1, -1, -1, -1, -1, string.Empty, -1);
    }

    public void BgmStop(int ms)
    {
        SdAtStopPrm(0, ms);
    }

    /// <summary>
    /// Reduces the native handle status of player 0 to 0 when it returns 0, otherwise 1.
    /// </summary>
    public int BgmStatus()
    {
        int ret = SdAtHandleStatus(0);

        if (ret == 0)
        {
            return 0;
        }
        else
        {
            return 1;
        }
    }

    public int VoiceStatus()
    {
        int ret = SdAtHandleStatus(1);

        if (ret == 0)
        {
            return 0;
        }
        else
        {
            return 1;
        }
    }

    //ゲインカーブ
    public void SdSetGrpVolInternal(int grp, int vol)
    {
        // Group 1 (SE) passes through linearly. For the other groups, a positive vol maps to 100 *
        // (0.2 + 0.8 * vol / 100), truncated. So 50 gives 60 and 1 gives 20 (20.8 truncated),
        // while 0 skips the curve and stays silent.
        if (grp == (int)1) { }
        else
        {
            if (vol > 0)
            {
                float LIMIT_BRIGHT_RATE = (float)(20.0f / 100.0f);
                float temp_vol = (float)vol;
                float temp_rate = (float)(temp_vol / 100);

                vol = (int)(100 * (LIMIT_BRIGHT_RATE + (1.0f - LIMIT_BRIGHT_RATE) * temp_rate));
            }
            else
            {
            }
        }
        SdSetGrpVol(grp, vol);
    }

    /// <summary>
    /// Stores the user level, then sends vol * app_bgm_vol / 100, truncated: 100 with an app level
    /// of 50 gives 50, which the BGM curve raises to 60.
    /// </summary>
    public void SetBgmVol(int vol)
    {
        bgm_vol = vol;

        float val = (float)app_bgm_vol / 100.0f;
        vol = (int)((float)vol * val);
        SdSetGrpVolInternal(0, vol);
    }

    /// <summary>
    /// Same product as BGM, but group 1 skips the curve, so 80 with an app level of 50 sends 40
    /// unchanged.
    /// </summary>
    public void SetSeVol(int vol)
    {
        se_vol = vol;

        float val = (float)app_se_vol / 100.0f;
        vol = (int)((float)vol * val);
        SdSetGrpVolInternal(1, vol);
    }

    public void SetVoiceVol(int vol)
    {
        voice_vol = vol;

        float val = (float)app_voice_vol / 100.0f;
        vol = (int)((float)vol * val);
        SdSetGrpVolInternal(2, vol);
    }

    /// <summary>
    /// Mirror of SetBgmVol with the roles swapped: the app level is stored and scaled by the user
    /// level, so either setter yields the same product.
    /// </summary>
    public void SetAppBgmVol(int vol)
    {
        app_bgm_vol = vol;

        float val = (float)bgm_vol / 100.0f;
        vol = (int)((float)vol * val);
        SdSetGrpVolInternal(0, vol);
    }

    public void SetAppSeVol(int vol)
    {
        app_se_vol = vol;

        float val = (float)se_vol / 100.0f;
        vol = (int)((float)vol * val);
        SdSetGrpVolInternal(1, vol);
    }

    public void SetAppVoiceVol(int vol)
    {
        app_voice_vol = vol;

        float val = (float)voice_vol / 100.0f;
        vol = (int)((float)vol * val);
        SdSetGrpVolInternal(2, vol);
    }

    /// <summary>
    /// Master volume goes straight to the driver with no curve or second factor.
    /// </summary>
    public void SetMasterVol(int vol)
    {
        SdSetMasterVolume(vol);

        master_vol = vol;
    }

    /// <summary>
    /// Getters return the stored levels as set, not the scaled or curved values sent to the driver.
    /// </summary>
    public int GetBgmVol()
    {
        return bgm_vol;
    }

    public int GetSeVol()
    {
        return se_vol;
    }

    public int GetVoiceVol()
    {
        return voice_vol;
    }

    public int GetAppBgmVol()
    {
        return app_bgm_vol;
    }

    public int GetAppSeVol()
    {
        return app_se_vol;
    }

    public int GetAppVoiceVol()
    {
        return app_voice_vol;
    }

    public int GetMasterVol()
    {
        return master_vol;
    }

    /// <summary>
    /// Returns -1 without calling the driver when the .ogg is missing; otherwise returns the
    /// driver's result. A load raises the bank-0 count that Update's stage 2 compares against
    /// init_install_num.
    /// </summary>
    public int MemLoad(string label){
		if (File.Exists(dataPathOut + label + ".ogg") == false) {
			return -1;
		}
        int bank = SdMemLoadBank(0, dataPathOut + label + ".ogg");
        return bank;
    }

    /// <summary>
    /// Same existence guard as MemLoad; unloading lowers the bank-0 count.
    /// </summary>
    public int MemUnload(string label){
		if (File.Exists(dataPathOut + label + ".ogg") == false) {
			return -1;
		}
        int bank = SdMemUnLoadBank(0, dataPathOut + label + ".ogg");
        return bank;
    }

    /// <summary>
    /// Clears every load in bank 0 at once.
    /// </summary>
    public int MemUnloadAll() {
        return SdMemUnLoadBankAll(0);
    }

    public int MemLoadCnt() {
        return SdMemLoadBankCnt(0);
    }

    /// <summary>
    /// Both table helpers resolve the file name against dataPathOut, like the list walks do.
    /// </summary>
    public int DataParam(string filename) {
        return SdDataParam(dataPathOut + filename);
    }

    public int WaveParam(string filename) {
        return SdWaveParam(dataPathOut + filename);
    }
    
    /// <summary>
    /// The count includes slots taken by "D" lines of bgmlist.txt as well as B lines from
    /// SoundInstall.
    /// </summary>
    public int GetBgmNum()
    {
        return bgm_idx;
    }

    /// <summary>
    /// Bounds are checked against array capacity, not the count, so an index between GetBgmNum and
    /// the capacity returns null from a never-filled slot rather than string.Empty.
    /// </summary>
    public string GetBgmLabel(int idx)
    {
        if (idx < 0) return string.Empty;
        if (idx >= sddata_bgm.Length) return string.Empty;
        return sddata_bgm[idx];
    }

    public int GetSeNum()
    {
        return se_idx;
    }
    /// <summary>
    /// Same capacity-based bounds as GetBgmLabel, applied to the SE table.
    /// </summary>
    public string GetSeLabel(int idx)
    {
        if (idx < 0) return string.Empty;
        if (idx >= sddata_se.Length) return string.Empty;
        return sddata_se[idx];
    }

    public int GetVoiceNum()
    {
        return voice_idx;
    }
    /// <summary>
    /// Same capacity-based bounds, applied to the voice table.
    /// </summary>
    public string GetVoiceLabel(int idx)
    {
        if (idx < 0) return string.Empty;
        if (idx >= sddata_voice.Length) return string.Empty;
        return sddata_voice[idx];
    }
}
