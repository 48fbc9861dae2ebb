namespace ElteRio.Windows.Theme
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Class StaticTitleBar is a borderless dialog's title strip: it shows the title and does not
    /// move the window.
    /// </summary>
    public class StaticTitleBar : Label
    {
        public StaticTitleBar()
        {
            this.ForeColor = Color.White;
            this.TextAlign = ContentAlignment.MiddleLeft;
        }

        /// <summary>
        /// Gets or sets the title shown on the bar.
        /// </summary>
        public string Title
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
