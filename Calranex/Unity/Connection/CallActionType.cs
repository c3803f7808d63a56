namespace Calranex.Unity.Connection
{
    /// <summary>
    /// The server's call action codes, as stored in menu entries, exit and after-message actions
    /// and routing rules.
    /// </summary>
    public enum CallActionType
    {
        CaIgnoreKey = 0,
        CaHangUp = 1,
        CaGoto = 2,
        CaTakeMessage = 4,
        CaSkipGreeting = 5,
        CaRepeatGreeting = 6,
        CaTransferToAlternateContactNumber = 7,
        CaRouteFromNextCallRoutingRule = 8
    }
}
