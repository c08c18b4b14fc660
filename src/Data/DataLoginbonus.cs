/*
 * Defines an asset, made from the Skeleton/Loginbonus menu, that holds an ordered list of login
 * bonus rewards, each a coin or skin reward with an amount.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UnityGame.Data
{
    [CreateAssetMenu(menuName = "Skeleton/Loginbonus")]
    public class DataLoginbonus : DataBase
    {
        public enum Kind
        {
            Coin,
            Skin,
        }

        [System.Serializable]
        public class LoginbonusParam
        {
            /// <summary>種類</summary>
            public Kind Type;
            /// <summary>量</summary>
            public int Amount;
        }

        public List<LoginbonusParam> Loginbonus;
    }
}
