/*
 * Names four currency kinds for the shop, IAP among them.
 */
namespace AlreNor.Services.MetaGame.Shop
{
    public enum CURRENCY {PREMIUM, SOFT, COINS, IAP}
}
