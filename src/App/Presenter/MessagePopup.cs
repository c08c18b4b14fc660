/*
 * A modal message popup with either one centre button or a left and right pair. It is driven by a
 * PopupParam fetched on each open, and that param is held in a local inside Start that all three
 * button handlers share. Left and centre run Callback0 and right runs Callback1. Once a callback
 * has run, the popup closes and drops the param unless IsContinue is set. Clicks that arrive while
 * no param is held are ignored.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using UnityGame.App.Manager;
using UnityGame.Core;
using UnityGame.Core.UI;
using UnityGame.Utility;

namespace UnityGame.App.Presenter
{
	/// <summary>
	/// ポップアップ
	/// </summary>
	public class MessagePopup : UIBase
	{
		/// <summary>
		/// ボタン表示種類
		/// </summary>
		public enum ShowType
		{
			/// <summary>
			/// １ボタン
			/// </summary>
			One,
			/// <summary>
			/// ２ボタン
			/// </summary>
			Two,
		}

		/// <summary>
		/// ポップアップ　パラメーター
		/// </summary>
		public class PopupParam
		{
			/// <summary>
			/// 表示するボタン
			/// </summary>
			public ShowType ShowType { get; set; }

			/// <summary>
			/// メッセージ
			/// </summary>
			public string Message { get; set; }
			/// <summary>
			/// ボタン名0
			/// </summary>
			public string BtnTextId0 { get; set; }
			/// <summary>
			/// ボタンをクリックしたときのアクション
			/// </summary>
			public UnityAction Callback0 { get; set; }

			/// <summary>
			/// ボタン名1
			/// </summary>
			public string BtnTextId1 { get; set; }
			/// <summary>
			/// ボタンをクリック時のアクション
			/// </summary>
			public UnityAction Callback1 { get; set; }

			/// <summary>
			/// 処理を継続させるかどうか
			/// </summary>
			public bool IsContinue { get; set; }
		}

		/// <summary>
		/// テキスト
		/// </summary>
		[SerializeField]
		Text _Text;

		/// <summary>
		/// ボタン
		/// </summary>
		[SerializeField]
		Button _BtnLeft;
		/// <summary>
		/// Together with _BtnLeft, this button is shown only for ShowType.Two.
		/// </summary>
		[SerializeField]
		Button _BtnRight;
		/// <summary>
		/// Shown only for ShowType.One, and it fires Callback0 just as the left button does.
		/// </summary>
		[SerializeField]
		Button _BtnCenter;

		/// <summary>
		/// Start
		/// </summary>
		void Start()
		{
			// パラメーター
			PopupParam param = null;
			// オープン状態の監視
			this.OnOpen()
				.Subscribe(_ =>
				{
					// Paramの取得
					param = _PopupParam.GetParam<PopupParam>();

					// 全てのボタンを非表示にする
					_BtnLeft.gameObject.SetActive( false);
					// Every button is hidden first, so none left on from a previous open stays
					// visible when the type changes.
					_BtnRight.gameObject.SetActive( false);
					_BtnCenter.gameObject.SetActive( false);

					// メッセージ
					_Text.text = param.Message;

					// ボタンの表示
					switch ( param.ShowType)
					{
						// BtnTextId0 and BtnTextId1 are ids that TextData.Get resolves to the
						// label text, not the label text itself. Any ShowType value other than One
						// or Two reaches default and leaves every button hidden.
						case ShowType.One:
							_BtnCenter.gameObject.SetActive( true);
							_BtnCenter.gameObject.GetChildText().text = TextData.Get( param.BtnTextId0);
							break;
						case ShowType.Two:
							_BtnLeft.gameObject.SetActive( true);
							_BtnLeft.gameObject.GetChildText().text = TextData.Get( param.BtnTextId0);
							_BtnRight.gameObject.SetActive( true);
							_BtnRight.gameObject.GetChildText().text = TextData.Get( param.BtnTextId1);
							break;
						default:
							break;
					}
				});

			// ボタンクリック時のアクション
			this._BtnLeft
				.OnClickAsObservable()
				.Merge( this._BtnCenter.OnClickAsObservable())
				.ThrottleFirst(TimeSpan.FromSeconds(0.1f))
				.Where(_ => param != null)
				.Subscribe(_ =>
				{
					// The callback runs before the IsContinue check, so the callback itself can
					// set IsContinue to true and keep the popup open.
					if ( param.Callback0 != null)
					{
					param.Callback0();
					}

					// 処理を継続させないのであれば初期化
					if ( !param.IsContinue)
					{
						// Clearing param makes the Where filter drop any later clicks until the
						// next OnOpen assigns a new one.
						param = null;
						Close();
					}

					PlaySeDecide();
				});

			// ThrottleFirst lets one click through and ignores further clicks for the next 0.1
			// seconds.
			this._BtnRight
				.OnClickAsObservable()
				.ThrottleFirst( TimeSpan.FromSeconds( 0.1f))
				.Where( _ => param != null)
				.Subscribe( _ =>
				{
					if ( param.Callback1 != null)
					{
						param.Callback1();
					}

					// 処理を継続させないのであれば初期化
					if ( !param.IsContinue)
					{
						param = null;
						Close();
					}

					PlaySeDecide();
				});
		}

		/// <summary>
		/// １ボタンのパラメーターを取得
		/// </summary>
		public static MessagePopup.PopupParam GetParamOne(string msg)
		{
			// The centre button's label id is fixed to "Common_Ok", and Callback0 is left null for
			// the caller to set.
			return new PopupParam
			{
					ShowType = ShowType.One,
					Message = msg,
					BtnTextId0 = "Common_Ok"
			};
		}

		/// <summary>
		/// ２ボタンのパラメーターを取得
		/// </summary>
		public static MessagePopup.PopupParam GetParamTwo(string msg, string btnid0, string btnid1)
		{
			// btnid0 labels the left button, which fires Callback0, and btnid1 labels the right
			// button, which fires Callback1.
			return new PopupParam
			{
					ShowType = ShowType.Two,
					Message = msg,
					BtnTextId0 = btnid0,
					BtnTextId1 = btnid1
			};
		}
	}
}
