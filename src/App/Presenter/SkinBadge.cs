/*
 * A badge image that is shown only when the saved coins cover the random-unlock cost and at least
 * one coin-unlocked skin is not yet among the saved skins. It is recomputed on each coin change
 * and once at start.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using UnityGame.App.Manager;
using UnityGame.Core;
using UnityGame.Data;

namespace UnityGame.App.Presenter
{
	public class SkinBadge : MonoBehaviour
	{
		/// <summary>
		/// スキンデータ
		/// </summary>
		[SerializeField]
		DataSkin _DataSkin;

		void Start()
		{
			var image = this.gameObject.GetImage();
			var save = SaveManager.Instance;
			var saveSkin = save.Game.Skins;

			UnityAction refresh = () =>
			{
				// The coin check comes first, so with too few coins the skin list is not scanned
				// at all.
				if ( save.Coin < _DataSkin.CostUnlockRandom)
				{
					image.enabled = false;
					return;
				}

				// A skin counts as owned when any saved skin has the same ID.
				if ( _DataSkin.Skins.Any( x => x.Type == SkinConditions.Coin && !saveSkin.Any( y => y.ID == x.ID)))
				{
					image.enabled = true;
					return;
				}

				image.enabled = false;
			};

			save.StreamCoin
				.Subscribe(_ => refresh());

			// This initial call sets the badge state without waiting for the first coin change.
			refresh();
		}
	}
}
