using System.Runtime.InteropServices;

// The program's id: the licence finds the product's registry key (install date, trial uses) under
// CLSID\{id}, read through the entry assembly's Guid (RightsManagementBase.OpenProductKey).
[assembly: Guid("80e1abc2-99ec-4592-865e-e23691cefe2e")]
