using System.Reflection;

// Read by MonLicenseFile2: a license applies to the versions released before its end of support.
[assembly: AssemblyMetadata("BuildDate", "2026-12-14")]
