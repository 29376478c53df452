using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A purchase flow implements this; OnShopReceipt is a coroutine, so receipt handling can wait on a
/// server round trip before the consume success or failure callback is reported.
/// </summary>
public interface PLPurchaseHandler
{
    /// <summary>
    /// 一連の購入フロー処理で使う
    /// </summary>
    string[] ProductIds { get; }

    /// <summary>
    /// GooglePlayのPublicKeyを設定
    /// </summary>
    string GooglePlayPublicKey { get; }

    /// <summary>
    /// BillingSupported後に呼ばれる
    /// リストを取得した瞬間に購入可能にしてしまうとUI返すの嫌だしね
    /// 購入可能になった後で
    /// </summary>
    /// <param name="products">Products.</param>
    void OnShopReceiveProducts(PLPurchaseProduct[] products);

    /// <summary>
    /// レシートの処理に必要なハンドラ
    /// </summary>
    /// <returns>The receipt.</returns>
    /// <param name="receipt">Receipt.</param>
    /// <param name="productId">Product identifier.</param>
    IEnumerator OnShopReceipt(string receipt, string productId, object purchaseHandle);

    /// <summary>
    /// 購入検証が確認できた（服を着せる場合はここで呼ぶ）
    /// </summary>
    /// <param name="json">Json.</param>
    void OnShopConsumeSuccesed(string json);

    /// <summary>
    /// 購入に失敗した時の処理
    /// </summary>
    /// <param name="error">Error.</param>
    void OnShopConsumeFailed(string error);

    /// <summary>
    /// 購入フロー処理で失敗したら
    /// </summary>
    /// <param name="productId">Product identifier.</param>
    void OnShopFail(string productId);
}
