/*
 * Base for effects on a kart: Awake runs the timer base setup, caches the required KartController,
 * then calls the OnInit hook.
 */
using UnityEngine;

namespace Jalledex
{
	/// <summary>
	/// 车辆特效，车辆本身的特效
	/// </summary>
	[RequireComponent(typeof(KartController))]
	public class KartEffect : TimerBehaviour
	{
		protected KartController kartController;

		protected override void Awake()
		{
			base.Awake();
			kartController = GetComponent<KartController>();
			OnInit();
		}

		protected virtual void OnInit()
		{
			
		}
	}
}
