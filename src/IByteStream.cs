/*
 * Disposable byte store with indexed single-byte reads and writes, truncation and duplication.
 */
using System;

internal interface IByteStream : IDisposable
{
	int GetLength();

	void ReadByteAt(int index, out byte value);

	void WriteByteAt(int index, ref byte value);

	void Truncate();

	IByteStream Duplicate();
}
