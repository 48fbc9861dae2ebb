namespace ElteRio.WhiteLabel
{
    using System.Drawing;

    /// <summary>
    /// Class WLConstants holds the brand's values. The icon is a placeholder until a brand icon
    /// is set.
    /// </summary>
    public static class WLConstants
    {
        /// <summary>
        /// Gets the icon of the dialogs.
        /// </summary>
        public static Icon SystemIcon
        {
            get
            {
                return SystemIcons.Application;
            }
        }
    }
}
