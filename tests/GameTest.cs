/*
 * Gives each test a fresh temporary data folder, exposed through GAME_DATA_DIR, and an engine
 * reset. It also sets every writable static field of the game assembly back to the value it held
 * when first recorded. That snapshot is taken once and restored before every test. Arrays and
 * generic collections are restored as shallow copies, so a test's edits never reach the snapshot.
 * Parallel runs are disabled because these statics and the environment variable are shared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Base of every test: an empty engine, a fresh save folder and the game's statics as they stood at start.
public abstract class GameTest : IDisposable
{
	static List<KeyValuePair<FieldInfo, object>> initialStatics;
	protected readonly string dataDir;

	protected GameTest()
	{
		dataDir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataDir);
		Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
		Engine.Reset();
		RestoreStatics();
	}

	public void Dispose()
	{
		Engine.Reset();
		// An IOException leaves the folder behind instead of failing the test.
		try { Directory.Delete(dataDir, true); } catch (IOException) { }
	}

	static void RestoreStatics()
	{
		if (initialStatics == null)
		{
			initialStatics = new List<KeyValuePair<FieldInfo, object>>();
			foreach (Type t in Assembly.Load("Assembly-CSharp").GetTypes())
			{
				if (t.ContainsGenericParameters) continue;
				// Forcing the static constructor first means the snapshot records initialized
				// values rather than field defaults.
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral && !f.IsInitOnly)
						initialStatics.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
			}
		}
		// Runs on the first construction too, so even the first test works on copies.
		foreach (var kv in initialStatics)
			kv.Key.SetValue(null, Copy(kv.Value));
	}

	static object Copy(object value)
	{
		if (value is Array a) return a.Clone();
		// The copy is built through a constructor that takes the source collection, so the
		// elements themselves stay shared.
		if (value is ICollection && value.GetType().IsGenericType)
			return Activator.CreateInstance(value.GetType(), value);
		return value;
	}

	protected static void Step(int frames = 1)
	{
		for (int i = 0; i < frames; i++) Engine.Step();
	}
}
