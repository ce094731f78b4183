/*
 * WPF window code-behind whose layout and content come entirely from its XAML.
 */
using System.Windows;

namespace OneNote {
    internal sealed partial class VersionUnsupported : Window {
        public VersionUnsupported() {
            InitializeComponent();
        }
    }
}
