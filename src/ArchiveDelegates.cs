/*
 * Declares delegate types for writing, opening and handling named archive entries as streams.
 */
using System.IO;

internal delegate void ArchiveEntryWriter(string name, Stream stream);

internal delegate Stream StreamOpener(string name);

internal delegate void ArchiveEntryHandler(string name, Stream stream);
