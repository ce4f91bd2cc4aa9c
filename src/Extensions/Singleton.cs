using UnityEngine;

namespace TalriNix.SDK.Extensions
{
	/// <summary>
	/// A component of which the scene holds one: Instance is the live one.
	/// </summary>
	public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T instance_ = null;

		public static T Instance
		{
			get { return instance_; }
		}

		protected virtual void Awake()
		{
			instance_ = this as T;
		}

		protected virtual void OnDestroy()
		{
			if(instance_ == this)
				instance_ = null;
		}
	}
}
