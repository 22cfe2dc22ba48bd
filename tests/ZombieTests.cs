/*
 * Checks the state machine of the match's Zombie1 against the local player: idle, chasing once
 * seen, combat with an attack every two seconds, a stagger on being hit, wandering after a long
 * idle, and giving up by distance. Zombie resets it at a chosen spot, and each test starts a fresh
 * match. The tests move Body directly to cross the distance and sight limits, and they read
 * attacks from console output.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using State = ZombieAI.ZombieState;

// J19 in the match: Zombie1 of GameScene.cs against the local player (its sensor sees 6 around it).
public class ZombieTests
{
	static Transform Body { get { return World.Get<PlayerController>().myTransform; } }

	// Zombie1 put at a spot and started over (OnEnable idles it).
	static ZombieAI Zombie(Vector3 at)
	{
		GameObject z = Commands.Find("Zombie1");
		// The zombie is moved while inactive, so the new position is already in place when
		// reactivation restarts it.
		z.SetActive(false);
		z.transform.position = at;
		z.SetActive(true);
		return z.GetComponent<ZombieAI>();
	}

	/// <summary>
	/// Lines are trimmed, so a trailing \r or spaces still count as an attack.
	/// </summary>
	static int Attacks(StringWriter log) { return log.ToString().Split('\n').Count(l => l.Trim() == "Attack!"); }

	static float Distance(ZombieAI z) { return Vector3.Distance(z.transform.position, Body.position); }

	[Fact]
	public void J19_Zombie_IdleSeesThePlayerChasesThenAttacksEveryTwoSeconds()
	{
		World w = Match.Start();
		ZombieAI z = Zombie(new Vector3(0f, 0f, 5f));
		Assert.Equal(State.Idle, z.zombieState);
		// The sensor is looked at every lookTimeOffset.
		w.Wait(z.lookTimeOffset + 0.05f);
		Assert.Equal(State.Chasing, z.zombieState);
		Assert.Same(Body, z.lookTarget);
		// Runs single frames, at most 120, and stops at the first one in Combat.
		for (int i = 0; i < 120 && z.zombieState != State.Combat; i++) Engine.Step();
		Assert.Equal(State.Combat, z.zombieState);
		// Combat starts about one unit from the player.
		Assert.InRange(Distance(z), 0.9f, 1.05f);
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			// The first attack comes between 1.95 and 2.05 seconds into combat, and the next one 2
			// seconds later.
			w.Wait(1.95f);
			Assert.Equal(0, Attacks(log));
			w.Wait(0.1f);
			Assert.Equal(1, Attacks(log));
			w.Wait(2f);
			Assert.Equal(2, Attacks(log));
		}
		finally { Console.SetOut(console); }
		Assert.Equal(State.Combat, z.zombieState);
	}

	[Fact]
	public void J19_Hit_StaggersBackThenChasesAgain()
	{
		World w = Match.Start();
		ZombieAI z = Zombie(new Vector3(0f, 0f, 3f));
		w.Wait(0.4f);
		Vector3 from = z.transform.position;
		// A hit from behind pushes the zombie forward along z.
		z.Hit(Vector3.forward, 0);
		Assert.Equal(State.TakeDamage, z.zombieState);
		w.Wait(0.75f);
		Assert.Equal(State.TakeDamage, z.zombieState);
		// After 0.75 s it is still staggering and has moved 0.75 to 1.2 units; 0.1 s later it
		// chases again.
		Assert.InRange(z.transform.position.z - from.z, 0.75f, 1.2f);
		w.Wait(0.1f);
		Assert.Equal(State.Chasing, z.zombieState);
	}

	[Fact]
	public void J19_NoTargetForFiveSeconds_WalksToARandomPointThenIdles()
	{
		World w = Match.Start();
		ZombieAI z = Zombie(new Vector3(-10f, 0f, -15f));
		UnityEngine.AI.NavMeshAgent agent = z.GetComponent<UnityEngine.AI.NavMeshAgent>();
		Vector3 from = z.transform.position;
		w.Wait(4.9f);
		Assert.Equal(State.Idle, z.zombieState);
		w.Wait(0.2f);
		// About five seconds with no target turn the idle into a walk to a random point.
		Assert.Equal(State.Random, z.zombieState);
		// The destination lies within range.y of the starting spot.
		Assert.InRange(Vector3.Distance(from, agent.destination), 0f, z.range.y);
		float left = agent.remainingDistance;
		w.Wait(0.5f);
		// In 0.5 s the remaining distance shrinks by 0.5 times the speed, within 0.05.
		Assert.InRange(agent.remainingDistance, left - 0.5f * agent.speed - 0.05f, left - 0.5f * agent.speed + 0.05f);
		// Waiting the remaining distance divided by the speed is enough to arrive, so it idles
		// within stopping distance.
		w.Wait(left / agent.speed);
		Assert.Equal(State.Idle, z.zombieState);
		Assert.InRange(agent.remainingDistance, 0f, agent.stoppingDistance);
	}

	[Fact]
	public void J19_GivesUp_ChaseBeyondTenUnseen_CombatChasesBeyondTwoAndAHalfSeen_IdlesBeyondFiveUnseen()
	{
		World w = Match.Start();
		ZombieAI z = Zombie(new Vector3(0f, 0f, 5f));
		w.Wait(0.4f);
		// Out of sight but within 10: the chase goes on.
		Body.position = z.transform.position + new Vector3(0f, 0f, -9.5f);
		w.Do("wait 0.6");
		Assert.Equal(State.Chasing, z.zombieState);
		// From the origin this is more than 10 from the zombie, so it gives up and clears its
		// target.
		Body.position = new Vector3(0f, 0f, -15f);
		w.Do("wait 0.6");
		Assert.Equal(State.Idle, z.zombieState);
		Assert.Null(z.lookTarget);

		Body.position = z.transform.position + new Vector3(0f, 0f, -4f);
		w.Do("wait 2.5");
		Assert.Equal(State.Combat, z.zombieState);
		// At 3 away, beyond 2.5 but still in sight, combat turns back into chasing on the very
		// next frame.
		Body.position = z.transform.position + new Vector3(0f, 0f, -3f);
		w.Do("wait 0");
		Assert.Equal(State.Chasing, z.zombieState);
		w.Do("wait 2");
		Assert.Equal(State.Combat, z.zombieState);
		// At 7 away, out of sight and beyond 5, it idles at once.
		Body.position = z.transform.position + new Vector3(0f, 0f, -7f);
		w.Do("wait 0");
		Assert.Equal(State.Idle, z.zombieState);
	}
}
