/// <summary>
/// Delegate mapping a name and value string to DeflateOptions.
/// </summary>
internal delegate DeflateOptions NameResolver(string name, string value);
