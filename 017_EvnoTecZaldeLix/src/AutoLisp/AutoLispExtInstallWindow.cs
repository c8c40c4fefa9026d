/*
 * WPF window for installing the AutoLISP extension; its constructor and InitializeComponent have
 * empty bodies.
 */
using System.Windows;
using System.Windows.Controls;

namespace EvnoTec.ZaldeLix.AutoLisp
{
    public partial class AutoLispExtInstallWindow : Window
    {
        public void InitializeComponent()
        {
        }
        public AutoLispExtInstallWindow()
        {
       
        }
    }
}
