// 001's WPF-free files name these WPF namespaces in using directives without using a type from
// them; outside Windows they are declared empty so those files compile here by link.
namespace System.Windows { }
namespace System.Windows.Controls { }
