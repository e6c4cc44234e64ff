/// <summary>
/// The statistics events the game sends to the server.
/// </summary>
public enum DZEventType
{
    GameLoaded,
    EnterPack,
    OpenPack,
    TutorGetChip,
    ShopOpen,
    BuyBust,
    PremiumShopOpen,
    PremiumShopClose,
    Buy,
    BuySuccess,
    GetChest
}
