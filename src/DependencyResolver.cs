/*
 * Handles a channel session by trying the current host and, if that host is not Okay, searching
 * the hosts it names for one that can open a channel. Handle sends three messages, subscribes the
 * provider's payload handler for the attempt, and in a finally block unsubscribes it and sends the
 * same three strings as text. ValidateModel recurses through host names and uses a ResolutionState
 * that counts visits per host and keeps the hosts that returned Error. The constructor's limit
 * caps how often any one host can be descended into.
 */
using System;
using System.Collections.Generic;

internal sealed class DependencyResolver : IChannelHandler
{
	private readonly int _maximumNumberOfChars;

	public DependencyResolver(int maximumNumberOfChars)
	{
		// A limit of 0 would skip every host, because visit counts start at 0 and are compared
		// with >=.
		if (maximumNumberOfChars < 1)
		{
			throw new ArgumentOutOfRangeException(StringTable.Lookup(1231881750), StringTable.Lookup(1231881757));
		}
		_maximumNumberOfChars = maximumNumberOfChars;
	}

	internal int GetMaxVisits()
	{
		return _maximumNumberOfChars;
	}

	public void Handle(DependencyProvider fieldInfo, IChannelSession mode)
	{
		if (fieldInfo == null)
		{
			throw new ArgumentNullException(StringTable.Lookup(1231881852));
		}
		if (mode == null)
		{
			throw new ArgumentNullException(StringTable.Lookup(1231881827));
		}
		mode.SendMessage(StringTable.Lookup(1231881814));
		mode.SendMessage(StringTable.Lookup(1231881801));
		mode.SendMessage(StringTable.Lookup(1231881896));
		mode.AddShutdown(new EventHandler<PayloadEventArgs<EventData>>(fieldInfo.HandlePayload));
		try
		{
			ResolutionError error = null;
			IHostInfo model = fieldInfo.GetCurrentHost();
			// The fallback search runs only when the current host's CreateChannel is not Okay, and
			// a failed search throws whatever ValidateModel stored in error.
			if (model.CreateChannel(mode) != ChannelHandle.Okay && !ValidateModel(mode, new ResolutionState(fieldInfo.GetHosts()), model.GetHostNames(), ref error))
			{
				throw error;
			}
		}
		finally
		{
			// A delegate built from the same instance and method is equal to the one added above,
			// so this call can remove that handler.
			mode.RemoveShutdown(new EventHandler<PayloadEventArgs<EventData>>(fieldInfo.HandlePayload));
			mode.SendText(StringTable.Lookup(1231881814));
			mode.SendText(StringTable.Lookup(1231881801));
			mode.SendText(StringTable.Lookup(1231881896));
		}
	}

	private bool ValidateModel(IChannelSession mode, ResolutionState context, string[] rels, ref ResolutionError error)
	{
		// An empty name list ends this branch with an error instead of a bare false.
		if (rels.Length == 0)
		{
			error = new ResolutionError(StringTable.Lookup(1231881866));
			return false;
		}
		List<IHostInfo> selectedItems = context.FindByNames(rels);
		if (selectedItems.Count == 0)
		{
			error = new ResolutionError(String.Format(StringTable.Lookup(1231881925), String.Join(StringTable.Lookup(1231844216), rels)));
			return false;
		}
		// OrderNodes is lazy, so a host deferred or visited during this loop is judged by the
		// state at the moment it is reached.
		foreach (IHostInfo child in context.OrderNodes(selectedItems))
		{
			// A host at its visit limit records an error but does not stop the loop, so a later
			// host can still succeed and clear it.
			if (context.GetVisitCount(child) >= _maximumNumberOfChars)
			{
				error = new ResolutionError(String.Format(StringTable.Lookup(1231882101), child.GetVersionText()));
				continue;
			}
			ChannelHandle status = child.CreateChannel(mode);
			switch (status)
			{
			// The visit count rises before the recursion into this host's own names, which bounds
			// cycles among hosts that name each other.
			case ChannelHandle.NoResponse:
				context.IncrementVisit(child);
				if (ValidateModel(mode, context, child.GetHostNames(), ref error))
				{
					status = ChannelHandle.Okay;
				}
				break;
			case ChannelHandle.Error:
				// A host that returns Error is deferred, so OrderNodes leaves it out of every
				// later step of this search.
				context.Defer(child);
				error = new ResolutionError(String.Format(StringTable.Lookup(1231882166), child.GetVersionText()));
				break;
			case ChannelHandle.Okay:
				error = null;
				break;
			}
			if (status == ChannelHandle.Okay)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Bookkeeping for one search: the hosts to search, how many times each has been descended
	/// into, and the hosts excluded after an Error.
	/// </summary>
	private sealed class ResolutionState
	{
		private readonly IList<IHostInfo> hosts;

		private readonly Dictionary<IHostInfo, int> visits;

		private readonly List<IHostInfo> deferred;

		public ResolutionState(IList<IHostInfo> items)
		{
			hosts = items;
			deferred = new List<IHostInfo>();
			visits = new Dictionary<IHostInfo, int>();
		}

		public void Defer(IHostInfo child)
		{
			deferred.Add(child);
		}

		public void IncrementVisit(IHostInfo child)
		{
			if (visits.TryGetValue(child, out var result))
			{
				visits[child] = ++result;
			}
			else
			{
				visits.Add(child, 1);
			}
		}

		public int GetVisitCount(IHostInfo child)
		{
			if (visits.TryGetValue(child, out var value))
			{
				return value;
			}
			return 0;
		}

		public List<IHostInfo> FindByNames(string[] rels)
		{
			int j;
			List<IHostInfo> result = new List<IHostInfo>();
			foreach (IHostInfo item in hosts)
			{
				string fn = item.GetVersionText();
				for (j = 0; j < rels.Length; j++)
				{
					// Each host is added at most once even if several names match it, and the
					// result follows the order of hosts, not of rels.
					if (rels[j] == fn)
					{
						result.Add(item);
						break;
					}
				}
			}
			return result;
		}

		public IEnumerable<IHostInfo> OrderNodes(List<IHostInfo> items)
		{
			List<IHostInfo> revisited = new List<IHostInfo>();
			for (int i = 0; i < items.Count; i++)
			{
				IHostInfo node = items[i];
				if (deferred.Contains(node))
				{
					continue;
				}
				if (visits.ContainsKey(node))
				{
					revisited.Add(node);
					continue;
				}
				yield return node;
			}
			// Hosts already visited are yielded only after every unvisited one, in their original
			// relative order.
			foreach (IHostInfo node in revisited)
			{
				yield return node;
			}
		}
	}
}
