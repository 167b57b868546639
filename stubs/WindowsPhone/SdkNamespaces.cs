// Stand-in for the Windows Phone SDK: namespaces that the project's files import without using
// anything from them.
namespace System.Device.Location { }
namespace Microsoft.Phone.Tasks { }
namespace Microsoft.Phone.Info { }
namespace System.Windows.Resources { }
namespace System.Windows.Ink { }
namespace System.Windows.Documents { }
namespace System.Windows.Media.Animation { }
namespace System.Windows.Controls.Primitives { }
namespace System.Windows.Markup { }
