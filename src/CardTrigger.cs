/*
 * Turns input on a card into selection events: tap mode selects on click, while slide-up mode
 * tracks a press and its drags. In slide-up mode it decides from the first movement whether the
 * gesture scrolls the surrounding panel or lifts the card, then moves the card along its own
 * vertical axis within limits. Each card runs a small state machine in mState. Releasing a lifted
 * card either reports a selection or starts an eased return, and LateUpdate drives the snap and
 * return animations through SnapUpdate. While the card moves, the UIDragPanelContents on the same
 * object is disabled so the panel doesn't scroll, and it is enabled again when the card settles.
 */
using UnityEngine;

[System.Serializable]
public class CardTrigger : MonoBehaviour {
	public enum CardTriggerState {
		Normal,
		FirstDrag,		// ドラッグ開始
		CardScrolling,	// スクロールしてる
		CardSelecting,	// めくってる
		SelectWait,		// 選択した
		SnapTo,
		BackToOriginalPosition,
	}

	public enum TriggerType {
		Tap,
		SlideUp,
	}

	/// <summary>
	/// Both callbacks receive this trigger's GameObject; onCardSelect fires on a tap or a completed
	/// slide, and onCardSnapFinish fires when a CardSnap animation ends.
	/// </summary>
	public delegate void OnCardSelect(GameObject go);
	public OnCardSelect onCardSelect = null;
	public delegate void OnCardSnapFinish(GameObject go);
	public OnCardSnapFinish onCardSnapFinish = null;
	
	public Transform cardTransform = null;
	/// <summary>
	/// Size of the BoxCollider, copied once in Awake; it stays Vector3.one when there is no
	/// collider, and its y sets the upper slide limit.
	/// </summary>
	private Vector3 cardSize = Vector3.one;
	public TriggerType triggerType = TriggerType.Tap;
	private	CardTriggerState mState = CardTriggerState.Normal;
	/// <summary>
	/// Static, so one slide-up press on any card claims it, and every other CardTrigger ignores new
	/// presses until that touch is released.
	/// </summary>
	[System.NonSerialized]
	static bool mLock = false;
	
	bool mPressed = false;
	/// <summary>
	/// The touch that claimed the lock; only a release from this same touch ends the press.
	/// </summary>
	int mTouchID = 0;
	
	/// <summary>
	/// mOffset is the world-space movement since the previous drag event, and mLastPos is the plane
	/// point of that event.
	/// </summary>
	Vector3 mOffset = Vector3.zero;
	Vector3 mLastPos = Vector3.zero;

	/// <summary>
	/// The card's local y ceiling is cardClipHeight minus cardSize.y, so for example a collider 152
	/// high gives a top of 100.
	/// </summary>
	private readonly int cardClipHeight = 252;

	public void Awake()
	{
		BoxCollider	c = gameObject.GetComponent<BoxCollider>();
		if (c)
			cardSize = c.size;
	}

	void ScrollLock() 
	{
		UIDragPanelContents	cdragPanel = gameObject.GetComponent<UIDragPanelContents>();
		if( cdragPanel )
			cdragPanel.enabled = false;
	}
	void ScrollUnlock() 
	{
		UIDragPanelContents	cdragPanel = gameObject.GetComponent<UIDragPanelContents>();
		if( cdragPanel )
			cdragPanel.enabled = true;
	}

	public void	OnClick()
	{
		// Tap mode only. A tap from Normal or SelectWait fires onCardSelect, so tapping a card
		// that is already selected fires it again.
		if( triggerType == TriggerType.Tap )
		{
		
			if( mState == CardTriggerState.SelectWait ||
				mState == CardTriggerState.Normal )
			{ 
				mState = CardTriggerState.SelectWait;
				if( onCardSelect != null )
				{
					onCardSelect(gameObject);
				}
			}
		}
	}

	public void OnPress (bool pressed)
	{
		if( triggerType != TriggerType.SlideUp ) return;

		if (pressed)
		{
			// mLock == true はロック中
			// mPressed == true は操作中
			if (!mLock && !mPressed)
			{
				// The touch is remembered and the state is reset to Normal, so the next drag
				// starts a fresh decision between scrolling and lifting.
				mTouchID = UICamera.currentTouchID;
				mLock = true;
				mPressed = true;
				mState = CardTriggerState.Normal;
			}
		}
		else if (mPressed && mTouchID == UICamera.currentTouchID)
		{
			// On release a scroll gesture just ends, while a lifted card goes to CardSelectEnd to
			// be selected or sent back; the lock is freed in both cases.
			if( mState == CardTriggerState.CardScrolling ) mState = CardTriggerState.Normal;
			else if( mState == CardTriggerState.CardSelecting ) CardSelectEnd();
		
			mLock = false;
			mPressed = false;
		}
	}

	public void OnDrag (Vector2 delta)
	{
		if( triggerType != TriggerType.SlideUp ) return;

		if (mPressed)
		{
			// Once the gesture is judged horizontal, later drags are left to the scroll panel
			// until the touch is released.
			if( mState == CardTriggerState.CardScrolling ) 
			{
				return;
			}

			// 横方向のカード移動
			UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;

			// Calculate the position on the cast panel plane
			Plane plane = new Plane(UICamera.currentCamera.transform.rotation * Vector3.back, UICamera.lastHit.point);
			// The touch is projected onto a plane that faces the camera and passes through the
			// last hit point, so offsets are in world units on the card's plane; a ray that misses
			// the plane drops this event.
			Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
			float dist = 0f;

			if (!plane.Raycast(ray, out dist)) return;

			Vector3 currentPos = ray.GetPoint(dist);
			
			// 初期化
			// ドラッグ動作前
			if( mState == CardTriggerState.Normal )
			{
				// The first drag event only records a starting point; the direction is decided on
				// the next event.
				mState = CardTriggerState.FirstDrag;
				mOffset = Vector3.zero;
				mLastPos = currentPos;
			}
			else
			{
				mOffset = currentPos - mLastPos;
				mLastPos = currentPos;
				
				// 縦横どちらがドラッグ量が多いか
				if( mState == CardTriggerState.FirstDrag )
				{
					// 縦方向が移動量が大きい
					if( Mathf.Abs(mOffset.y) >  Mathf.Abs(mOffset.x) )
					{
						// カード
						mState = CardTriggerState.CardSelecting;
						// Example: an offset of (3, 5) has a larger y, so the card is lifted,
						// while (5, 5) is a tie and counts as scrolling.
						CardSelectStart();
					}
					// 横方向が移動量が大きい
					else
					{
						// スクロール
						mState = CardTriggerState.CardScrolling;
					}
				}
				else
				{
					// Reached once the card is lifted, because CardScrolling returned early and
					// FirstDrag is handled just above.
					CardSelectDrag();
				}
			}
		}
	}
		
	/// <summary>
	/// カードめくり開始　
	/// </summary>
	void CardSelectStart()
	{
		// まだ画像がない時
		if( !cardTransform ) return;

		// スクロールを止める	
		ScrollLock();
	}
	
	/// <summary>
	///　カードスライド中
	/// </summary>
	void CardSelectDrag()
	{ 
		// まだ画像がない時
		if( !cardTransform ) return;


		// カードめくり
		/// Local変換した奴を修正して戻す
		Vector3	offset = mOffset;
		// 斜め移動を無効、縦方向か横方向かしか受け付けない
		if( offset.x != 0 || offset.y != 0 )
		{
			// The movement is converted to card-local space, its x and z are zeroed, and it is
			// converted back, so the card follows only its own vertical axis; a zero offset skips
			// the conversion. After the move, local y is clamped between 0 and cardClipHeight -
			// cardSize.y.
			offset = cardTransform.InverseTransformDirection(offset);
			offset.Scale(new Vector3( 0, 1, 0 ));
			offset = cardTransform.TransformDirection(offset);
		}
		
		// カード位置を移動
		cardTransform.position = cardTransform.position + offset;
		// 上めくれ位置で制御
		if( cardTransform.localPosition.y > cardClipHeight - cardSize.y ) cardTransform.localPosition = new Vector3( cardTransform.localPosition.x, cardClipHeight-cardSize.y, cardTransform.localPosition.z );
			// 下は0で制御
		if( cardTransform.localPosition.y < 0 ) cardTransform.localPosition = new Vector3( cardTransform.localPosition.x, 0, cardTransform.localPosition.z );
	}
	
	/// <summary>
	/// カードめくり終了
	/// </summary>
	void CardSelectEnd()
	{
		// まだ画像がない時
		if( !cardTransform ) return;

		// カード位置が丁度良い位置まで行ってるかどうか
		if( cardTransform.localPosition.y == cardClipHeight - cardSize.y )
		{
			//  通知する
			mState = CardTriggerState.SelectWait;
			// When pushed past the top, the clamp in CardSelectDrag sets local y to exactly
			// cardClipHeight - cardSize.y, so this equality means the card reached the top; any
			// lower release is sent back.
			if( onCardSelect != null )
			{
				onCardSelect(gameObject);
			}

			// スクロールを再開開始		
			ScrollUnlock();
		}
		else 
		{
			// A short slide sends the card back to its resting position; the scroll panel is
			// unlocked once it arrives.
			mState = CardTriggerState.BackToOriginalPosition;
		}
	}
	
	/// <summary>
	/// Both animations end by unlocking the scroll panel: SnapTo settles in SelectWait and notifies
	/// its callback, while the return settles in Normal.
	/// </summary>
	public void LateUpdate() 
	{
		// まだ画像がない時
		if( !cardTransform ) return;

		if( mState == CardTriggerState.SnapTo )
		{
			if( SnapUpdate(cardTransform, mSnapToPosition, mSnapToScale) )
			{
				mState = CardTriggerState.SelectWait;
				
				if( onCardSnapFinish != null )
				{
					onCardSnapFinish(gameObject);
				}

				// スクロールを再開開始
				ScrollUnlock();
			}
		}
		else if(mState == CardTriggerState.BackToOriginalPosition)
		{
			// The card returns to this trigger's own position at unit scale, the same values
			// ForceCardCancel sets at once.
			if( SnapUpdate(cardTransform, transform.position, Vector3.one) )
			{
				mState = CardTriggerState.Normal;

				// スクロールを再開開始
				ScrollUnlock();
			}
		}
	}
	
	/// <summary>
	/// Targets stored by CardSnap and read by LateUpdate while the state is SnapTo.
	/// </summary>
	private Vector3	mSnapToPosition = Vector3.zero;
	private Vector3	mSnapToScale = Vector3.one;
	/// <summary>
	/// Ignored unless the card is idle or selected, so a drag in progress or a running animation
	/// isn't interrupted.
	/// </summary>
	public void	CardSnap( Vector3 position, Vector3 scale)
	{
		if( mState == CardTriggerState.Normal || 
			mState == CardTriggerState.SelectWait )
		{
			// スクロールを止める	
			ScrollLock();
			
			mState = CardTriggerState.SnapTo;
			mSnapToPosition = position;
			mSnapToScale = scale;
		}	
	}

	/// <summary>
	/// Each call moves a quarter of the remaining distance and eases the scale by a quarter too.
	/// Once that step is under 0.01, meaning less than 0.04 remains, position and scale jump to the
	/// targets and true is returned. Example: starting 1 unit away leaves 0.75, then 0.5625, and so
	/// on; position alone decides when the animation finishes.
	/// </summary>
	public static bool SnapUpdate(Transform transform, Vector3 target, Vector3 scale)
	{
		Vector3 dir = target - transform.position;
		dir *= 0.25f;
		
		bool ret = false;
		if (dir.magnitude < 0.01f)
		{
			transform.position = target;
			transform.localScale = scale;
			ret = true;
		}
		else
		{
			transform.position = transform.position + dir;
			
			Vector3 dst = scale - transform.localScale;
			dst *= 0.25f;
			transform.localScale = transform.localScale + dst;
		}
		return ret;
	}

	/// <summary>
	/// Only a selected card is sent back; in any other state nothing changes.
	/// </summary>
	public void CardCancel()
	{
		if( mState == CardTriggerState.SelectWait ) 
		{
			mState = CardTriggerState.BackToOriginalPosition;
		}
	}

	/// <summary>
	/// Resets at once from any state, without animation; mPressed and the shared lock are left as
	/// they are.
	/// </summary>
	public void ForceCardCancel()
	{ 
		cardTransform.position = transform.position;
		cardTransform.localScale = Vector3.one;

		mState = CardTriggerState.Normal;
		// スクロールを再開開始		
		ScrollUnlock();
	}
}
