/*
 * Event data carrying one ChannelSettings record, set at construction and read through GetRecord;
 * it cannot be replaced afterwards.
 */
using System;

internal sealed class RecordEventArgs : EventArgs
{
	private ChannelSettings record;

	public RecordEventArgs(ChannelSettings settings)
	{
		SetRecord(settings);
	}

	public ChannelSettings GetRecord()
	{
			return record;
	}

	private void SetRecord(ChannelSettings settings)
	{
		record = settings;
	}
}
