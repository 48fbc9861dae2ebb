namespace ElteRio.Windows.Theme
{
    using System.Windows.Forms;

    /// <summary>
    /// Class ButtonEx is the themed button of the dialogs.
    /// </summary>
    public class ButtonEx : Button
    {
        /// <summary>
        /// Gets or sets the text shown on the button.
        /// </summary>
        public string DisplayText
        {
            get
            {
                return this.Text;
            }
            set
            {
                this.Text = value;
            }
        }
    }
}
