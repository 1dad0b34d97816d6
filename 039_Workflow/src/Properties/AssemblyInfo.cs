using System.Runtime.InteropServices;

// The program's id: the licence finds the product's registry key (install date, trial uses) under
// CLSID\{id}, read through the entry assembly's Guid (RightsManagementBase.OpenProductKey).
[assembly: Guid("f010c283-6977-4fc7-8a72-874f21c9cf5b")]
