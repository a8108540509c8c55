using System.Reflection;

// Read by MonBranding; the fields that the JSON leaves out keep their defaults.
[assembly: AssemblyMetadata("Brand", "{\"Company\":\"Briretec\"}")]
