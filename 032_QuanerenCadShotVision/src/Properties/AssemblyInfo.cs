using System.Runtime.InteropServices;

// The program's id: the licence finds the product's registry key (install date, trial uses) under
// CLSID\{id}, read through the entry assembly's Guid (RightsManagementBase.OpenProductKey).
[assembly: Guid("f0fa4690-fce0-4e2d-89fe-6c18bc2b1ba2")]
