/*
 * Disposable holder exposing its items as a Span<T>.
 */
using System;

internal interface Lease<T> : IDisposable
{
	Span<T> GetItems();
}
