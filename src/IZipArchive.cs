/*
 * Disposable archive abstraction covering opening, reading, writing, renaming, copying, moving and
 * deleting entries, directories, comments, checksums and validation. Many operations come as a
 * synchronous method plus a Begin/End pair in the .NET asynchronous programming model: each Begin
 * call takes a callback and state object and returns a result object, which the matching End call
 * takes to yield the outcome.
 */
using System;
using System.Collections.Generic;
using System.Threading;

internal interface IZipArchive : IChannelCounter, IDisposable
{
	uint GetFlags();

	string GetComment();

	void SetComment(string comment);

	string GetNormalizedPath(string path);

	KeyBlob OpenFromBytes(byte[] data, bool readOnly);

	KeyBlob OpenFromPath(string path, bool readOnly);

	/// <summary>
	/// Result types tie each Begin to its End; OpenFile and ReadFile both use OperationResult and
	/// both End methods return a KeyBlob.
	/// </summary>
	OperationResult BeginOpenFile(string path, AsyncCallback callback, object state);

	KeyBlob EndOpenFile(OperationResult result);

	KeyBlob OpenFile(string path);

	OperationResult BeginReadFile(string path, AsyncCallback callback, object state);

	KeyBlob EndReadFile(OperationResult result);

	void DeleteFile(string path);

	byte[] ReadData(string path, KeyKind kind, bool readOnly);

	ByteArrayAsyncResult BeginReadData(string path, KeyKind kind, AsyncCallback callback, object state);

	byte[] EndReadData(ByteArrayAsyncResult result);

	byte[] ReadAllBytes(string path, bool readOnly);

	void RenameFile(string oldPath, string newPath);

	byte[] TransformBytes(byte[] data, ulong offset, uint length);

	AsyncReadResult BeginTransformBytes(byte[] data, ulong offset, uint length, AsyncCallback callback, object state);

	byte[] EndTransformBytes(AsyncReadResult result);

	KeyValuePair<string, KeyBlob>[] ListEntries(byte[] data);

	IAsyncListResult BeginListFiles(string path, AsyncCallback callback, object state);

	string EndListFiles(IAsyncListResult result);

	void CreateDirectory(string path);

	void CopyFile(string sourcePath, string destinationPath);

	void RemoveDirectory(string path);

	void WriteFile(string path, KeyBlob blob);

	ExchangeValues OpenStream(string path, bool readOnly);

	void MoveFile(string sourcePath, string destinationPath);

	void WriteBytes(byte[] data, KeyBlob blob);

	/// <summary>
	/// ProcessAsync returns nothing, so its outcome comes back only through the supplied
	/// AutoResetEvent and the ErrorInfo callback.
	/// </summary>
	void ProcessAsync(byte[] data, ulong offset, byte[] buffer, int bufferOffset, int length, AutoResetEvent completed, Action<ErrorInfo> onError);

	void Validate(byte[] data);

	AsyncStateResult BeginValidate(byte[] data, AsyncCallback callback, object state);

	void EndValidate(AsyncStateResult result);

	/// <summary>
	/// Both checksum methods work on uint values: one starts from a seed, the other from an
	/// existing checksum plus a byte array.
	/// </summary>
	uint ComputeChecksum(uint seed);

	uint UpdateChecksum(uint checksum, byte[] data);

	IByteSource OpenWithOffset(byte[] data, IZipArchive archive, uint offset, int length, long? position);
}
