/*
 * Fills the credits scroll view with a fixed multi-line credits text when the scene starts and
 * sets its scroll bar value to 0, and the close handler returns to the menu scene with no
 * transition.
 */
using System;
[Serializable]
public class sCredit : SceneBase
{
    public override void StartScene()
    {
        base.StartScene();
        // The text uses "\n" line breaks and blank lines between sections, so its line count sets
        // how far the view can scroll.
        string text = "\n◇原作◇\n原田一郎\n\n\n◇キャスト◇\n桐崎 千棘　/　青木 春香\n\n小野寺 小咲　/　白石 夏美\n\n\n◇プロデューサー◇\nKAZEMARU\n\n◇ディレクター◇\n森本 一郎\n\n◇デザイン◇\n川口 次郎\n石井 三郎\n西田 四郎\n\n◇サウンド◇\n上野 五郎\n\n◇BGM◇\n北原 六郎\n\n◇プロモーション◇\n東野 七海\n南 八重\n中島 九美\n\n◇品質管理◇\n秋山 十郎\n春田 一平\n夏目 二平\n\n◇技術協力◇\n冬木 三平\n谷口 四平\n坂本 五平\n浜田 六平\n森 七平\n\n◇サーバー協力◇\n㈱サンプルネット\n岸 八平\n杉 九平\n松 十平\n竹 一太\n\n\n◇開発◇\n㈲サンプル工房\n\n◇プロデューサー◇\n梅 二太\n\n◇マネージャー◇\n桜 三太\n\n◇企画◇\n桃 四太\n\n◇運営◇\n栗 五太\n\n◇開発統括◇\n柿 六太\n柚 七太\n\n◇プロジェクトマネージャー◇\n梨 八太\n\n◇ディレクター◇\n桐 九太\n\n◇ゲームデザイン◇\n楓 花子\nジョン ドウ\n椿 十太\n\n◇デザイン◇\n藤 一男\n菊 二男\n\n◇プログラム◇\n蘭 三男\n萩 四男\n葵 五男\n蓮 六男\n菫 七男\n\n◇インフラ◇\n芹 八男\n\n◇テスター◇\n蕗 九男\n蓬\n\n◇デザイン協力◇\n㈲すたじおサンプル\n\n◇フォント協力◇\nサンプルフォント株式会社\n\n◇制作協力◇\n㈱例題出版　「週刊サンプル」編集部 ・ ライツ事業部\n㈱例題映像\n㈲例題動画\n\n\nPresented by\nExample Game Studio\n\n\n© 原田一郎 ／ 例題出版・例題映像 ・例題動画・例題放送\n© 2014 Example Game Studio\n";
        // The label sits under the "scroll_text" object, so both names must match the scene's
        // hierarchy or a lookup fails.
        ExtensionsModule.FindDescendant(ExtensionsModule.FindDescendant(this, "scroll_text"), "Label").GetComponent<UILabel>().text = text;
        ExtensionsModule.FindDescendant(this, "scroll_bar").GetComponent<UIScrollBar>().scrollValue = 0f;
    }
    public void OnCloseClick()
    {
        SceneManager.GetInstance().ChangeScene("s_menu", SceneManager.TransitionMode.Instant);
    }
}
