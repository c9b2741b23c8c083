using System.Windows.Controls;

namespace Office365Checker.viewTemplates
{
    public partial class view_AADInfo : UserControl
    {
        /// <summary>
        /// Tenant data of an area (Azure AD, Exchange, Teams, ...). The captions are those of the
        /// Azure AD data; the other areas overwrite or hide them.
        /// </summary>
        public view_AADInfo()
        {
            InitializeComponent();
            lbl_LabelStreet.Content = Properties.Language.str_street;
            lbl_LabelCity.Content = Properties.Language.str_city;
            lbl_LabelCountry.Content = Properties.Language.str_country;
            lbl_LabelTelephone.Content = Properties.Language.str_telephone;
            lbl_LabelPrivacy.Content = Properties.Language.str_privacy;
            lbl_LabelURl.Content = "URL";
            lbl_LAbelUser.Content = Properties.Language.str_usercount;
        }
    }
}
