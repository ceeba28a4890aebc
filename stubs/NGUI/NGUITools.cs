// Stand-in for NGUI's EventDelegate (a target's method called by name), NGUITools and NGUIDebug.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public class EventDelegate
{
	public class Parameter
	{
		public Object obj;
		public Type expectedType;
	}

	public MonoBehaviour target;
	public string methodName;
	public Parameter[] parameters;
	MethodInfo method;

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		this.target = target;
		this.methodName = methodName;
		method = target.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
		parameters = new Parameter[method.GetParameters().Length];
		for (int i = 0; i < parameters.Length; i++) parameters[i] = new Parameter();
	}

	public void Execute()
	{
		if (target == null) return;
		object[] args = new object[parameters.Length];
		for (int i = 0; i < args.Length; i++) args[i] = parameters[i].obj;
		method.Invoke(target, args);
	}

	// The same target and method are added once.
	public static void Add(List<EventDelegate> list, EventDelegate del)
	{
		if (!list.Exists(d => d.target == del.target && d.methodName == del.methodName)) list.Add(del);
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate d in list.ToArray()) d.Execute();
	}
}

public static class NGUITools
{
	// What was asked to play, kept as the only effect.
	public static AudioClip lastSound, bgm;
	public static float bgmVolume;

	public static void SetActive(GameObject go, bool state) { go.SetActive(state); }
	public static void PlaySound(AudioClip clip) { lastSound = clip; }
	public static void PlayBgm(AudioClip clip, float volume, float pitch) { bgm = clip; bgmVolume = volume; }

	// The engine stand-in has no culling masks: the active camera on that layer, else the main one.
	public static Camera FindCameraForLayer(int layer)
	{
		foreach (GameObject go in EngineHost.Scene)
			if (go.layer == layer && go.activeInHierarchy && go.camera != null && go.camera.enabled) return go.camera;
		return Camera.main;
	}
}

public static class NGUIDebug
{
	public static void Log(string text) { Debug.Log(text); }
}
