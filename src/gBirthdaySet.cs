/*
 * Asks for a birthday before a purchase and enforces monthly spending limits by age. OpenDialog
 * first checks Config.instance.isPurchased. If it is set, the limit is checked at once, and either
 * the ok handler runs or an error dialog opens with the cancel handler. Otherwise the gadget
 * opens, holding the handlers and the price. On awake, the inputs are filled from the birthday
 * saved in Config, and OnSubmit enables the OK button only for a parsable, valid date. OnOkClick
 * saves the date, runs the same limit check against the stored price and then destroys the gadget.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class gBirthdaySet : GadgetBase {

	#region = Constants =====================================
	[System.NonSerialized] public const string GADGET_SCENE_NAME = "g_birthday_set";

	#endregion	// Constants
	#region = Variables =====================================
	/// <summary>
	/// Set by OpenDialog's init callback before Show; OnOkClick and OnBackClick read these.
	/// </summary>
	[HideInInspector]
	public Boo.Lang.ICallable okHandler;

	[HideInInspector]
	public Boo.Lang.ICallable cancelHandler;

	[HideInInspector]
	public int purchasePrice;

	public GameObject animationObject;
	public UIInput		yearInput;
	public UIInput		monthInput;
	public UIInput		dayInput;
	public UIImageButton	birthdaySetButton;	// 生年月日を保存するボタン
	#endregion	// Variables
	#region = Methods ==================================
	// =================================================
	public static void ShowGadget() {
		var gadget = GetInstance();
		if(gadget == null) {
		   	// Show runs in the creation callback when no instance exists yet.
		   	GadgetManager.GetInstance().CreateGadget(gBirthdaySet.GADGET_SCENE_NAME, created => created.Show());
		} else {
			gadget.Show();
		}
	}
	
	// -------------------------------------
	public static void ShowGadget(CompilerGenerated.BirthdaySetInitCallback initcb) {
		var gadget = GetInstance();
		if(gadget == null) {
			GadgetManager.GetInstance().CreateGadget(gBirthdaySet.GADGET_SCENE_NAME, created => {
				initcb(created as gBirthdaySet);
				created.Show();
			});
		} else {
			initcb(gadget as gBirthdaySet);
			gadget.Show();
		}
	}
	
	// -------------------------------------
	public static void HideGadget(bool destroy) {
		gBirthdaySet gadget = GetInstance();
		if(gadget != null) {
			gadget.Hide(destroy);
		}
	}
	
	// -------------------------------------
	public static void HideGadget() {
		HideGadget(false);
	}
	
	// -------------------------------------
	public static gBirthdaySet GetInstance() {
		return GadgetManager.GetInstance().GetGadgetObject(GADGET_SCENE_NAME) as gBirthdaySet;
	}
	
	// -------------------------------------
	public static bool IsValidGadget {
		get {
			return GadgetManager.GetInstance().IsValidGadget(GADGET_SCENE_NAME);
		}
	}
	
	// -------------------------------------
	public static bool IsShowStableGadget {
		get {
			var gadget = GetInstance();
			return gadget != null && gadget.IsStable && gadget.IsShow;
		}
	}
	
	// ---------------------------------
	public override string GetGadgetName() {
		return GADGET_SCENE_NAME;
	}

	// ---------------------------------
	public static void OpenDialog(int price, Boo.Lang.ICallable okhandler, Boo.Lang.ICallable cancelhandler) {
		if(Config.instance.isPurchased) {
			if(CheckPurchaseLimit(price)) {
				if(okhandler != null) {
					// Handlers are called with an empty argument array.
					okhandler.Call(new object[0]);
				}
			} else {
				gDialog2btn.Open1btnDialog( DialogTitle.Error, DialogMessage.PurchaseLimit() , cancelhandler);
			}
		} else {
			SoundPlayer.PlaySE((int)SoundPlayer.SoundID.SE_OPEN_DIALOG);
			var initcb = new CompilerGenerated.BirthdaySetInitCallback( delegate(gBirthdaySet gadget) {
				gadget.okHandler = okhandler;
				gadget.cancelHandler = cancelhandler;
				gadget.purchasePrice = price;
			});
			ShowGadget(initcb);
		}
	}
	// -------------------------------------
	public override void AwakeMain() {
		base.AwakeMain();
		BirthdayInit();
	}
	
	// -------------------------------------
	protected override IEnumerator StartShow() {
		var animation = animationObject.GetComponent<Animation>();

		// PlayNow starts the clip at once, and the loop yields one frame at a time until the
		// animation stops.
		animation.PlayQueued("dialog_in", QueueMode.PlayNow);
		while(animation.isPlaying) {
			yield return null;
		}
	}
	#endregion	// Methods
	#region = Public interfaces =============================

	// -------------------------------------
	public void OnOkClick() {
		// The date is checked again here, so text that fails parsing or validation never reaches
		// the int.Parse calls below.
		if( IsDate() ) {
			// 誕生日の設定を保存する
			Config.instance.purchase_birthday_yyyy	= int.Parse( yearInput.text );
			Config.instance.purchase_birthday_mm	= int.Parse( monthInput.text );
			Config.instance.purchase_birthday_dd	= int.Parse( dayInput.text );
			Config.Save();
		} else {
			// ダイアログを生成する
			gDialog2btn.Open1btnDialog( DialogTitle.Error, DialogMessage.BirthDayError(), null );
			// Returning early keeps the dialog open after the error; neither handler is called.
			return;
		}
		
		if(CheckPurchaseLimit(purchasePrice)) {
			if(okHandler != null) {
				okHandler.Call(new object[0]);
			}
		} else {
			gDialog2btn.Open1btnDialog( DialogTitle.Error, DialogMessage.PurchaseLimit() , cancelHandler);
		}

		// Runs after both branches, so the gadget is destroyed even when the limit error dialog
		// opens; that dialog takes cancelHandler.
		Hide(true);
	}

	// -------------------------------------
	public void OnBackClick() {
		if(cancelHandler != null) {
			cancelHandler.Call(new object[0]);
		}
		Hide(true);
	}
	#endregion	// Public interfaces
	#region = Private interfaces ============================

	// -------------------------------------
	void BirthdayInit()
	{
		if( yearInput ){
			yearInput.label.text	= string.Empty;
			yearInput.defaultText	= string.Empty;
			// A stored value of 0 or less means no saved birthday, so the field is left empty. The
			// same rule applies to month and day.
			if( Config.instance.purchase_birthday_yyyy > 0 ) {
				yearInput.text		= Config.instance.purchase_birthday_yyyy.ToString();
			} else {
				yearInput.text		= string.Empty;
			}
		}
		
		if( monthInput ){
			monthInput.label.text	= string.Empty;
			monthInput.defaultText	= string.Empty;
			if( Config.instance.purchase_birthday_mm > 0 ) {
				monthInput.text		= Config.instance.purchase_birthday_mm.ToString();
			} else {
				monthInput.text		= string.Empty;
			}
		}
		
		if( dayInput  ){
			dayInput.label.text		= string.Empty;
			dayInput.defaultText	= string.Empty;
			if( Config.instance.purchase_birthday_dd > 0 ) {
				dayInput.text		= Config.instance.purchase_birthday_dd.ToString();
			} else {
				dayInput.text		= string.Empty;
			}
		}

		// Button state is set after prefilling, so a valid saved birthday starts with the OK
		// button enabled.
		OnSubmit();	// ボタン状態を管理する
	}
	
	// -------------------------------------
	/// <summary>
	/// 数値が変更されたタイミングで決定ボタンの状態を変更できるように呼び出す
	/// </summary>
	public void OnSubmit() {
		if( birthdaySetButton ){
			birthdaySetButton.isEnabled	= IsDate();
		}
	}
	
	// -------------------------------------
	/// <summary>
	/// 正常な日付かどうか
	/// </summary>
	/// <returns>
	/// true:正常な日付
	/// </returns>
	private bool IsDate() {
		// If any input field is not assigned, the date counts as invalid.
		if( (yearInput == null) || (monthInput == null) || (dayInput == null) ){
			return false;
		}
		
		int year;
		int month;
		int day;
		bool isDate = false;
		
		// int.Parse throws on empty, non-numeric or out-of-range text; the catch turns any such
		// exception into false. Config.IsDate decides whether the three numbers form a valid date.
		try{
			year    = int.Parse( yearInput.text );
			month   = int.Parse( monthInput.text );
			day     = int.Parse( dayInput.text );
			
			isDate  = Config.IsDate( year, month, day );
		} catch (System.Exception) {
			isDate  = false;
		}
		
		return isDate;
	}
	
	// -------------------------------------
	/// <summary>
	/// 購入年齢による購入限度額を超えていないかを確認する
	/// </summary>
	/// <param name="price">購入する数値</param>
	/// <returns>
	/// true:問題無し
	/// </returns>
	private static bool CheckPurchaseLimit( int price ) {
		// 現在の購入年齢を取得
		int age				= Config.instance.GetPurchaseAge();
		// 現在の購入額を取得
		int use_money		= Config.instance.useMoney;
		
		// 先月購入していた場合に、購入年齢を満たした場合は課金額をリセットする
		if( Config.instance.IsLastPurchaseChangeMonth() ) {
			// The running total restarts from zero when this returns true.
			use_money		= 0;
		}
		
		// 購入予定金額を加算して検査する
		use_money			= use_money + price;
		
		// Example: age 15, 4000 already used and a price of 1200 give 5200, which is over 5000, so
		// the purchase is refused. Age 17 with 9000 used and the same price gives 10200, over
		// 10000, so it is refused too. At 18 or older, neither limit applies.
		if(age < 16 && use_money > 5000) {
			return false;
		}
		
		if(age < 18 && use_money > 10000) {
			return false;
		}
		
		// ================================================
		// 検査をクリア
		return true;
	}

	#endregion	// Private interfaces
}
