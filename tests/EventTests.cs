/*
 * Checks that ad events raised through `events` reach only the handlers attached at that moment.
 * It also checks that EventManager posts reach every listener registered for a type, or only the
 * given target when that target is registered. Probe records its GameObject's name in a shared log
 * and can run a callback, which lets the test change registrations in the middle of a post.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The ad events and the EventManager's rules the game rests on.
public class EventTests : PlayerTest
{
	class Probe : MonoBehaviour, IListener
	{
		public List<string> log;
		public Action then;
		public void OnEvent(EVENT_TYPE t, Component sender) { log.Add(name); then?.Invoke(); }
	}

	[Fact]
	public void AdEventsReachTheirSubscribersAndDoNothingWithoutOne()
	{
		// With no subscriber these calls must not throw, and they add to no count.
		events.FireShowAds();
		events.FireHideAds();
		int shown = 0, hidden = 0;
		EventHandler s = (o, e) => shown++, h = (o, e) => hidden++;
		events.ShowAds += s;
		events.HideAds += h;
		events.FireShowAds();
		events.FireShowAds();
		events.FireHideAds();
		events.ShowAds -= s;
		events.HideAds -= h;
		Assert.Equal((2, 1), (shown, hidden));
	}

	[Fact]
	public void PostsReachTheListenersRegisteredWhenTheyStartAndOnlyTheTargetWhenOneIsGiven()
	{
		var em = new GameObject("GameManager").AddComponent<EventManager>();
		var log = new List<string>();
		Probe P(string n) { var p = new GameObject(n).AddComponent<Probe>(); p.log = log; return p; }
		Probe a = P("a"), b = P("b"), c = P("c"), d = P("d");
		const EVENT_TYPE T = EVENT_TYPE.TALK_GAMER;
		foreach (var p in new[] { a, b, c }) em.AddListener(T, p);

		em.PostNotification(T, a, b);
		em.PostNotification(T, a, d); // d is not registered for T
		Assert.Equal(new[] { "b" }, log);

		log.Clear();
		// The listeners are removed and re-added during this post, yet it still reaches a, b and
		// c; only the next post sees d alone.
		a.then = () => { em.RemoveEvent(T); em.AddListener(T, d); };
		em.PostNotification(T, a);
		Assert.Equal(new[] { "a", "b", "c" }, log);
		log.Clear();
		em.PostNotification(T, a);
		Assert.Equal(new[] { "d" }, log);

		a.then = null;
		em.AddListener(T, a);
		UnityEngine.Object.Destroy(d.gameObject);
		// One fixed step lets the destroy take effect, so neither post reaches d.
		Engine.Frame(Engine.FixedStep);
		log.Clear();
		em.PostNotification(T, a);
		em.PostNotification(T, a, d);
		Assert.Equal(new[] { "a" }, log);
	}
}
