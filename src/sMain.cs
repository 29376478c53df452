/*
 * Main scene that runs the player's home screen. PreStartScene builds the gadgets,
 * StartBeginProcess waits until the status and character gadgets are stable, and StartScene either
 * shows news or starts the server check. The news page is shown only once per run, tracked by a
 * static flag, and only outside the tutorial. RoutineCheck polls the server at most every 300
 * seconds, shows the login bonus and reward dialogs, applies data updates, then restarts itself by
 * name. Process drives the navigation balloon from a frame counter, and every hit guard taken from
 * gUnderButtons is released with the same handle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
[Serializable]
public class sMain : SceneBase
{
	public const string SCENE_NAME = "s_main";
	
	/// <summary>
	/// Static, so it survives scene changes: after the news web view returns here, StartScene takes
	/// the routine-check branch instead.
	/// </summary>
	private static bool _news_show;
	/// <summary>
	/// Static, like _news_show, so the first-talk voice plays once per run.
	/// </summary>
	private static bool _begining_voice;
	
	private bool _navigation_enable;
	
	/// <summary>
	/// The setter resets _navigation_frame only when the value actually changes, so setting the
	/// same value again does not restart the timing.
	/// </summary>
	public bool NavigationEnable
	{
		get
		{
			return _navigation_enable;
		}
		set
		{
			if (value == _navigation_enable)
			{
				return;
			}
			_navigation_enable = value;
			_navigation_frame = 0;
		}
	}
	
	/// <summary>
	/// Earliest time the next RoutineCheck may contact the server; it is static, so the 300-second
	/// spacing holds across re-entries of this scene.
	/// </summary>
	private static DateTime _next_check_tikcs = DateTime.Now;
	
	/// <summary>
	/// Lets the next RoutineCheck run as soon as its other wait conditions clear.
	/// </summary>
	public static void ResetCheckTicks()
	{
		_next_check_tikcs = DateTime.Now;
	}
	
	/// <summary>
	/// Counts Process calls since navigation was enabled or the balloon last opened or closed.
	/// </summary>
	private int _navigation_frame;
	
	public override void PreStartScene()
	{
		gFullHitGuard.CreateFullHitGuard();
		// The debug gadgets are created only in debug builds.
		if (BuildConstant.isDebugMode)
		{
			gDebugInfo.ShowGadget();
			gBuildConstant.ShowGadget();
		}
		gStatus.StartInitialize();
		gParameter.StartInitialize();
		gCharacter.StartInitialize();
		gUnderButtons.ShowGadget();
		gInlineEffect.CreateGadget();
	}
	
	public override IEnumerator StartBeginProcess()
	{
		// Yields one frame first so the gadgets started in PreStartScene get a frame to begin
		// showing before stability is polled.
		yield return null;
		while ((!gStatus.IsShowStableGadget) || (!gCharacter.IsShowStableGadget))
		{
			UnityEngine.Debug.Log("step");
			yield return null;
		}
		UnityEngine.Debug.Log("EndBeginProcess: main");
	}

	public override void StartScene()
	{
		// When the tutorial flag is set, the news branch is skipped, and RoutineCheck itself
		// returns after one frame.
		if (gTutorial.isTutorial)
		{
			gTutorial.TutorialExec();
			gTutorial.SceneEnd();
		}

		if (!_news_show && !gTutorial.isTutorial)
		{
			_news_show = true;
			// The handle blocks input until ShowNews releases it, just before leaving for the web
			// view.
			AppBehaviour.SafeProc hg = gUnderButtons.EnableHitGuard(this);
			StartCoroutine(ShowNews(hg));
		}
		else
		{
			AppBehaviour.SafeProc hg = gUnderButtons.EnableHitGuard(this);
			StartCoroutine(WaitRoutineCheck(hg));
		}
	}

	/// <summary>
	/// Does not start RoutineCheck; that happens when this scene starts again and _news_show sends
	/// StartScene to the other branch.
	/// </summary>
	private IEnumerator ShowNews(AppBehaviour.SafeProc hg)
	{
		yield return null;
		gUnderButtons.DisableHitGuard(hg);
		sWebView.ChangeWebViewScene(GameSettings.WEBVIEW_URL_NEWS);
	}

	private IEnumerator WaitRoutineCheck(AppBehaviour.SafeProc hg)
	{
		while (IsSable == false)
		{
			yield return null;
		}

		UnityEngine.Debug.Log("start routine check");
		// Started by name so StopCoroutine("RoutineCheck") can stop it. If a check is due, it runs
		// up to its first yield and sets mIsRoutineChecking before control returns here; if it is
		// still waiting for its time, the flag is false and the loop below ends at once.
		StartCoroutine("RoutineCheck");

		while (mIsRoutineChecking == true)
		{
			yield return null;
		}

		if (_begining_voice == false && !gTutorial.isTutorial)
		{
			_begining_voice = true;
			yield return StartCoroutine(ShowFirstTalk());
		}
		// Enabling navigation resets the frame counter, so the first navigation text appears about
		// 10 seconds later.
		gUnderButtons.DisableHitGuard(hg);
		this.NavigationEnable = true;
	}

	private IEnumerator ShowFirstTalk()
	{
		HeroinVoiceMaster beging_vioce = GetBeginingVoice();
		gTalkBalloon.OpenTalkBalloon(beging_vioce.voice_text, beging_vioce.label);
		// Waits one frame before polling, so IsPlaying reflects the balloon that was just opened.
		yield return null;
		while (gTalkBalloon.IsPlaying() == true)
		{
			yield return null;
		}
	}
	
	private HeroinVoiceMaster GetBeginingVoice()
	{
		HeroinData heroin_data = Player.GetInstance().current_heroin;
		HeroinMetadata meta = HeroinMetadata.Heroins[heroin_data.heroin_master_id];
		Config config = Config.GetInstance();
		DateTime now = DateTime.Now;
		// Matches only month and day against the config, so with birthday_mm 3 and birthday_dd 14,
		// every March 14 gives the birthday voice.
		if (now.Month == config.birthday_mm && now.Day == config.birthday_dd)
		{
			int id = meta.SystemBirthdayVoiceId;
			return MasterData.GetMaster<HeroinVoiceMaster>(id);
		}
		// Otherwise takes the first voice set, indexed by the heroine's mood_type, which must be a
		// valid index into that set.
		int id2 = meta.SystemVoiceIDs[0][heroin_data.mood_type];
		return MasterData.GetMaster<HeroinVoiceMaster>(id2);
	}
	
	/// <summary>
	/// True from when a check starts contacting the server until it finishes; Process pauses the
	/// navigation timing during that time.
	/// </summary>
	private bool mIsRoutineChecking;
	public override void Process()
	{
		if (mIsRoutineChecking == true)
		{
			return;
		}
		if (!this.NavigationEnable)
		{
			return;
		}
		
		if (gTutorial.isTutorial) 
		{
			return;
		}
		
		_navigation_frame = _navigation_frame + 1;
		// Counts 60 frames as one second. The balloon opens when the counter reaches 601 (601/60 ≈
		// 10.02 > 10) and closes when it reaches 301 (301/60 ≈ 5.02 > 5).
		double nextSeconds = (double)_navigation_frame / 60.0;
		if (!gNavigation.IsPlaying())
		{
			if (!(nextSeconds <= 10f))
			{
				string nextText = GetNavigationText();
				gNavigation.OpenNavigation(nextText);
				_navigation_frame = 0;
			}
		}
		else if (!(nextSeconds <= 5f))
		{
			gNavigation.CloseTalkBalloon();
			_navigation_frame = 0;
		}
	}
	
	public override IEnumerator StartEndProcess()
	{
		// Stopping by name works only because every start of RoutineCheck uses the string form.
		StopCoroutine("RoutineCheck");
		this.NavigationEnable = false;
		gNavigation.CloseTalkBalloon();
		yield return null;
		while (gNavigation.IsPlaying())
		{
			yield return null;
		}
	}
	
	public override void EndScene()
	{
	}
	
	/// <summary>
	/// Builds a pool of texts and picks one uniformly at random. The normal texts are always in the
	/// pool, and the affection and ticket texts are added only while the matching value is above 0,
	/// so the normal set must not be empty or index 0 is invalid.
	/// </summary>
	private string GetNavigationText()
	{
		HeroinData heroin_data = Player.GetInstance().current_heroin;
		HeroinMetadata meta = HeroinMetadata.Heroins[heroin_data.heroin_master_id];
		List<object> list = new List<object>();
		using (var enumerator = meta.NavigationNormalTexts.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				object text = enumerator.Current;
				list.Add(text);
			}
		}
		if (heroin_data.GetFureaiValueWithRecoveryDate() > 0)
		{
			using (var enumerator2 = meta.NavigationFureaiTexts.GetEnumerator())
			{
				while (enumerator2.MoveNext())
				{
					object text2 = enumerator2.Current;
					list.Add(text2);
				}
			}
		}
		if (heroin_data.GetActionValueWithRecoveryDate() > 0)
		{
			using (var enumerator3 = meta.NavigationTicketTexts.GetEnumerator())
			{
				while (enumerator3.MoveNext())
				{
					object text3 = enumerator3.Current;
					list.Add(text3);
				}
			}
		}
		// The upper bound is exclusive, so the index ranges over 0 to Count-1.
		int index = UnityEngine.Random.Range(0, list.Count);
		object value = list[index];
		if (!(value is string))
		{
			// Entries that are not strings are converted through the Boo runtime before the cast.
			value = Boo.Lang.Runtime.RuntimeServices.Coerce(value, typeof(string));
		}
		return (string)value;
	}
	
	public IEnumerator RoutineCheck()
	{
		// In the tutorial it ends after one frame and does not reschedule itself.
		if (gTutorial.isTutorial)
		{
			yield return null;
			yield break;
		}
		
		while (IsSable == false || gTalkBalloon.IsPlaying() == true || gNavigation.IsPlaying() == true || _next_check_tikcs > DateTime.Now)
		{
			yield return null;
		}
		
		UnityEngine.Debug.Log("RoutineCheck");
		
		// Set before the request, so the next check waits 300 seconds even when this one fails.
		_next_check_tikcs = DateTime.Now.AddSeconds(300);
		mIsRoutineChecking = true;
		
		
		// ネットワーク通信
		AppBehaviour.SafeProc hg = gUnderButtons.EnableHitGuard(this);
        // ここでインスタンスを作っておく引数としても渡せる
        ApiStatusUpdate request = new ApiStatusUpdate();
        yield return StartCoroutine(NisekoiNetworkUtil.StartReqest(request));
        // In local master mode the response is replaced with dummy data after the request.
        if (DataManager.IsLocalMaserMode)
        {
            // マスター常駐ならレスポンス偽装します
            request.SetDebugResponse(CreateDummyResponse(request));
        }

        if (request.IsSuccesed)
        {
            // ResponseがNullかどうかはこのIF使ってください
            if (request.Response != null)
            {
                ApiStatusUpdate.SvResponse response = request.Response;

                // ログインボーナス
                if (response.LoginBonus != null && response.LoginBonus.BonusGetStatus == 0 && response.LoginBonus.LoginDays > 0)
                {
                    int loginCymCount = response.LoginBonus.LoginDays;
                    gBonusWindow.OpenWindow(loginCymCount);

                    while (gBonusWindow.IsValidGadget)
                    {
                        yield return null;
                    }
                }

                // 報酬受取
                if (response.DistributionItem != null && response.DistributionItem.Length > 0)
                {
                    // Each server item becomes one dialog group with its title and its name and
                    // count entries.
                    List<gDialogDistribute.DistributeGroup> groups = new List<gDialogDistribute.DistributeGroup>();

                    foreach (SvDistributionItem item in response.DistributionItem)
                    {
                        gDialogDistribute.DistributeGroup group = new gDialogDistribute.DistributeGroup();
                        group.title = item.Title;

                        List<gDialogDistribute.DistributeItem> items = new List<gDialogDistribute.DistributeItem>();

                        foreach (SvDistributionItemItem new_item in item.Item)
                        {
                            gDialogDistribute.DistributeItem itm = new gDialogDistribute.DistributeItem();
                            itm.item_name = new_item.Name;
                            itm.item_num = new_item.Num;
                            items.Add(itm);
                        }

                        group.items = items.ToArray();
                        groups.Add(group);
                    }
                    gDialogDistribute.DistributeGroup[] distribute_groups = groups.ToArray();
                    gDialogDistribute.OpenDialog(distribute_groups, null);
                    // Waits one frame before polling IsValidGadget, as with the talk balloon.
                    yield return null;

                    while (gDialogDistribute.IsValidGadget)
                    {
                        yield return null;
                    }
                }

                // チケット更新
                if (response.TicketDataUpdate != null && response.TicketDataUpdate.Length > 0)
                {
                    foreach (TicketData expensed_ticket_data in response.TicketDataUpdate)
                    {
                        PlayerData.UpdateData<TicketData>(expensed_ticket_data);
                    }
                }

                // アイテム更新
                 if (response.ItemDataUpdate != null && response.ItemDataUpdate.Length > 0)
                {
                    foreach (ItemData expensed_item_data in response.ItemDataUpdate)
                    {
                        PlayerData.UpdateData<ItemData>(expensed_item_data);
                    }
                }

                // スキン更新
                if (response.HeroinCostumeDataUpdate != null && response.HeroinCostumeDataUpdate.Length > 0)
                {
                    foreach (HeroinCostumeData expensed_heroin_costume_data in response.HeroinCostumeDataUpdate)
                    {
                        PlayerData.UpdateData<HeroinCostumeData>(expensed_heroin_costume_data);
                    }
                }

                // 声更新
                 if (response.HeroinVoiceDataUpdate != null && response.HeroinVoiceDataUpdate.Length > 0)
                {
                    foreach (HeroinVoiceData expensed_heroin_voice_data in response.HeroinVoiceDataUpdate)
                    {
                        PlayerData.UpdateData<HeroinVoiceData>(expensed_heroin_voice_data);
                    }
                    // Refreshes the voice shown in the status gadget once all voice records are
                    // stored.
                    gStatus.GetInstance().RefreshVoice();
                }
            }
        }
		
		
		if(!request.IsSuccesed)
		{
			gDialog2btn.OpenNetworkErrorDialog(request, null);
			yield return StartCoroutine(gDialog2btn.StartCloseWait());
			// In this case the game leaves for the title scene and this coroutine ends here.
			if (request.IsUpdateRequest)
			{
				sTitle.ChangeScene();
				yield break;
			}
		}
		
		gUnderButtons.DisableHitGuard(hg);
		mIsRoutineChecking = false;
		
		// Restarts by name so the stop in StartEndProcess still applies; the new run waits for
		// _next_check_tikcs.
		StartCoroutine("RoutineCheck");
	}
	
	private ApiStatusUpdate.SvResponse CreateDummyResponse(ApiStatusUpdate response)
	{
		// Fake response with a 9-day login bonus at status 0 and two reward groups of two items
		// each, so both dialogs appear.
		ApiStatusUpdate.SvResponse res = new ApiStatusUpdate.SvResponse();

        SvLoginBunus lb = new SvLoginBunus();
        lb.LoginDays = 9;
        lb.BonusGetStatus = 0;
        res.LoginBonus = lb;


        res.DistributionItem = new SvDistributionItem[2];

        SvDistributionItem di_sub = new SvDistributionItem();
        di_sub.Title = "テスト１";
        di_sub.Item = new SvDistributionItemItem[2];
        SvDistributionItemItem di_item_sub = new SvDistributionItemItem();
        di_item_sub.Name = "アイテム１";
        di_item_sub.Num = "一個";
        di_sub.Item[0] = di_item_sub;
        di_item_sub = new SvDistributionItemItem();
        di_item_sub.Name = "アイテム２";
        di_item_sub.Num = "一個";
        di_sub.Item[1] = di_item_sub;
        res.DistributionItem[0] = di_sub;

        di_sub = new SvDistributionItem();
        di_sub.Title = "テスト２";
        di_sub.Item = new SvDistributionItemItem[2];
        di_item_sub = new SvDistributionItemItem();
        di_item_sub.Name = "アイテム１";
        di_item_sub.Num = "一個";
        di_sub.Item[0] = di_item_sub;
        di_item_sub = new SvDistributionItemItem();
        di_item_sub.Name = "アイテム２";
        di_item_sub.Num = "一個";
        di_sub.Item[1] = di_item_sub;
        res.DistributionItem[1] = di_sub;

        return res;

	}
}
