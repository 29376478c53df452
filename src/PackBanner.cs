/*
 * Shows a ticket pack banner. A coroutine fills the banner and hit sprites from the master's
 * banner_img_path, the price setter formats the price label, and a click is passed on through
 * onPackBannerSelect. master must be set before StartInitProcess runs, since both sprite paths
 * come from it.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;

using UnityEngine;

[Serializable]
public partial class PackBanner : MonoBehaviour {
    public AssetBundleAtlasLoader atlasLoader;

    // 画像
    public UISprite bannerSprite = null;
    public UISprite hitSprite = null;

    // 価格ラベル
    public UILabel priceLabel = null;

    public OnPackBannerSelect onPackBannerSelect = null;

    private TicketPackMaster mMaster;
    private int mPrice;

    public TicketPackMaster master {
        get { return mMaster; }
        set { mMaster = value; }
    }

    [NonSerialized]
    private static string HIT_SPRITE_NAME = "common_chip_white";

    public IEnumerator StartInitProcess() {

        // アイテムの当たり
        if (hitSprite && atlasLoader != null) {
            Debug.Log ("hitSprite AtlasLoader".ToString ());
            // The pattern matches only '/', so for a path like packs/banner_a the hit sprite loads
            // from packs/ followed by HIT_SPRITE_NAME.
            String[] names = new Regex("[\\/]").Split(this.mMaster.banner_img_path);
            String path = names[0] + "/" + PackBanner.HIT_SPRITE_NAME; 
            yield return this.StartCoroutine(atlasLoader.StartLoadAndSetAtlasSprite(hitSprite.gameObject, path));
        }

        if (bannerSprite) {
            if (atlasLoader != null) { 
                Debug.Log ("bannerSprite AtlasLoader".ToString ());
                String path = this.mMaster.banner_img_path;
                yield return this.StartCoroutine(atlasLoader.StartLoadAndSetAtlasSprite(bannerSprite.gameObject, path));
            }
            else {
                yield return null;
                // Without a loader, the sprite name is the second path segment, banner_a in that
                // example; a path without '/' throws here.
                String[] names = new Regex("[\\/]").Split(this.mMaster.banner_img_path);
                String imageName = names[1];
                this.bannerSprite.spriteName = imageName;
            }
        }
        else {
            yield return null;
        }
    }
    
    // 価格のサムネール
    public int price {
        get { return this.mPrice; }
        set {
            this.mPrice = value;
            if ( this.priceLabel ) {
                // Formats the price with group separators and no decimals, so 12345 shows as ¥
                // 12,345 under a culture that groups with commas.
                this.priceLabel.text = string.Format("¥ {0:#,0}", this.mPrice);
            }
        }
    }
    
    // バナークリック時のイベントを拾う
    public void OnBannerClick() {
        if (onPackBannerSelect != null) {
            onPackBannerSelect(this);
        }
    }
}
