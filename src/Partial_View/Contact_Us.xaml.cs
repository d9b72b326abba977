/*
 * Fills the contact page's text fields once, at construction, with the phone numbers, email,
 * address and company name from App.clientdetails. Later changes to those values are not shown.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelneNia.Partial_View
{
    /// <summary>
    /// Interaction logic for Contact_Us.xaml
    /// </summary>
    public partial class Contact_Us : UserControl
    {
        public Contact_Us()
        {
            InitializeComponent();
            primaryMob.Text = App.clientdetails.primary_mobileNo;
            secondaryMob.Text = App.clientdetails.secondary_mobileNo;
            contactEmail.Text = App.clientdetails.contact_email;
            contactAddress.Text = App.clientdetails.contact_address;
            companyName.Text = App.clientdetails.Companyname;

        }
    }
}
