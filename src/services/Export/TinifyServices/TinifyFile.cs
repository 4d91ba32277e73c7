/*
 * Holds the parts of one file path, computed once from the full path without touching the disk.
 */
using System;

namespace MenuOnlineFendanix.services.Export.TinifyServices;

using System.IO;

public class TinifyFile
{
    public string Name { get; }
    public string FullName { get; }
    public string Extension { get; }
    public string DirectoryName { get; }

    public TinifyFile(string fullName)
    {
        FullName = fullName;
        Name = Path.GetFileName(fullName);
        // Extension is lowercased, so "a.GIF" yields ".gif"; Name keeps its original case.
        Extension = Path.GetExtension(fullName).ToLowerInvariant();
        DirectoryName = Path.GetDirectoryName(fullName);
    }
}
