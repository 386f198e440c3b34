namespace AssistanceApp.Enums
{
    public enum ChatLoginSource
    {
        /// <summary>
        /// Members numbered 0 to 2 in order.
        /// </summary>
        Home = 0,
        PINEnter ,
        PINLoginFlow 
    }
}
