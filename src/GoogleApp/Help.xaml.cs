/*
 * Code-behind for a page that only loads its XAML layout.
 */
using Microsoft.Phone.Controls;

namespace GoogleApp
{
    public partial class Help : PhoneApplicationPage
    {
        public Help()
        {
            InitializeComponent();
        }
    }
}
