/*
 * Declares a disposable source whose whole content is returned as one byte array.
 */
using System;

internal interface IByteSource : IDisposable {
    byte[] GetBytes();
}
