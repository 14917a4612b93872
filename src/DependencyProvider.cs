/*
 * Contract for an event subscriber that also lists its host handlers and a default one.
 */
using System.Collections.Generic;

internal interface DependencyProvider : IConnectionConfig
{
	void Subscribe(object sender, PayloadEventArgs<EventData> args);

	IList<IHostInfo> GetHandlers();

	IHostInfo GetDefaultHandler();
}
