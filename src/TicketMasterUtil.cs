/*
 * Writes a text file that lists every unordered pair of ticket kinds. A kind is a heroine 1 to 2,
 * a rarity 1 to 5 and a parameter 1 to 3, giving 30 kinds. Each line holds both kinds, each
 * written as rarity,heroine,parameter.
 */
using System;
using System.IO;
using System.Collections.Generic;

[Serializable]
public class TicketMasterUtil
{
    public static void SaveTicketMixMasterData()
    {
        string filepath = Constant.AssetSavePath + "ticketmix_master.txt";
        string raw = string.Empty;
        string basic = "{1},{0},{2}";
        string unique = "{0},{1}\n";
        Dictionary<string, int> use_keys = new Dictionary<string, int>();
        for (int a_heroin = 1; a_heroin < 3; a_heroin++)
        {
            for (int a_rarity = 1; a_rarity < 6; a_rarity++)
            {
                for (int a_param = 1; a_param < 4; a_param++)
                {
                    for (int b_heroin = 1; b_heroin < 3; b_heroin++)
                    {
                        for (int b_rarity = 1; b_rarity < 6; b_rarity++)
                        {
                            for (int b_param = 1; b_param < 4; b_param++)
                            {
                                string row1 = string.Format(basic, a_heroin, a_rarity, a_param);
                                string row2 = string.Format(basic, b_heroin, b_rarity, b_param);
                                // A pair is skipped when its reversed line was already written, so
                                // each unordered pair appears once, and a kind paired with itself
                                // is kept. With 30 kinds this gives 30 × 31 / 2 = 465 lines.
                                if (use_keys.ContainsKey(string.Format(unique, row2, row1)))
                                {
                                    continue;
                                }
                                string newKey = string.Format(unique, row1, row2);
                                raw += newKey;
                                use_keys.Add(newKey, 0);
                            }
                        }
                    }
                }
            }
        }
        // The text is written once at the end under Constant.AssetSavePath, replacing any existing
        // file.
        System.IO.File.WriteAllText(filepath, raw);
    }
}
