namespace AlreNor.Services.MetaGame.Shop
{
    /// <summary>
    /// What a product costs in one currency.
    /// </summary>
    public class ShopProductPrice
    {
        public CURRENCY Currency { get; private set; }
        public int      Amount   { get; private set; }

        public ShopProductPrice(CURRENCY currency, int amount)
        {
            Currency = currency;
            Amount = amount;
        }
    }
}
