namespace AlreNor.Services.MetaGame.Money
{
    /// <summary>
    /// What a money transaction is for, sent with it to the server.
    /// </summary>
    public enum TransactionSource { NONE }
}
