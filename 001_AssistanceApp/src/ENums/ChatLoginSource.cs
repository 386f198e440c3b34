namespace AssistanceApp.Enums
{
    public enum ChatLoginSource
    {
        /// <summary>
        /// Members numbered 0 to 4 in order.
        /// </summary>
        Home = 0,
        PINEnter ,
        PINLoginFlow,
        PINCreate,
        SetupPIN
    }
}
