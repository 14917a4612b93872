/// <summary>
/// Combines state reading with Start, redeclaring GetState with new so it returns T.
/// </summary>
internal interface Cursor3<T> : IStateReader, IStartable { new T GetState(); }
