// Stand-in machinery for the service plugins (ads, billing), not part of any SDK: what a plugin
// reports asynchronously is queued here and run on a later frame, as the real SDKs answer after
// the call returns. The queue lives on a hidden object ("ServiceFrames") made on first use; a
// scene load destroys it and drops what was still queued.
using System;
using System.Collections.Generic;
using UnityEngine;

internal sealed class ServiceFrames : MonoBehaviour
{
	static readonly List<KeyValuePair<int, Action>> pending = new List<KeyValuePair<int, Action>>();
	static ServiceFrames runner;

	/// <summary>Runs action on the Update of the frame that many frames from now (1 = next frame).</summary>
	internal static void Later(int frames, Action action)
	{
		if (runner == null)
		{
			pending.Clear();
			GameObject go = new GameObject("ServiceFrames");
			DontDestroyOnLoad(go);
			runner = go.AddComponent<ServiceFrames>();
		}
		pending.Add(new KeyValuePair<int, Action>(Time.frameCount + Math.Max(1, frames), action));
	}

	void Update()
	{
		foreach (KeyValuePair<int, Action> p in pending.ToArray())
		{
			if (p.Key > Time.frameCount)
				continue;
			pending.Remove(p);
			p.Value();
		}
	}

	void OnDestroy()
	{
		if (runner == this)
			pending.Clear();
	}
}
