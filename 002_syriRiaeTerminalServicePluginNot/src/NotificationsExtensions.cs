// Declares the namespaces of the NotificationsExtensions package, which no registry serves; its toast classes come from
// Microsoft.Toolkit.Uwp.Notifications (global using in the project file), which has the same members.
namespace NotificationsExtensions.Toasts { }
