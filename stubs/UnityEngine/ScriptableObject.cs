// Engine stand-in: UnityEngine.ScriptableObject, a data object outside any GameObject.
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		// Created without messages (the asset loader fills it first, then sends Awake/OnEnable).
		internal static ScriptableObject CreateInert(Type type)
		{
			if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract)
			{
				Debug.LogError("Instance of " + type + " couldn't be created because it is not a ScriptableObject type.");
				return null;
			}
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.m_Name = "";
			return so;
		}
	}
}
