/*
 * Defines a field attribute that carries a method name, a button label and arguments for an
 * inspector button; AllowMultiple lets one field carry several.
 */
using System;
using UnityEngine;

namespace UnityGame.Develop
{
    /// <summary>インスペクタにボタンを表示する属性</summary>
    [AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
    public sealed class ButtonAttribute : PropertyAttribute
    {
        /// <summary>呼び出す関数名</summary>
        public string Function { get; private set; }
        /// <summary>ボタン名</summary>
        public string Name { get; private set; }
        /// <summary>関数に渡す引数</summary>
        public object[] Parameters { get; private set; }

        /// <summary>
        /// Arguments after the name are collected into Parameters; with none, Parameters is an
        /// empty array.
        /// </summary>
        public ButtonAttribute(string function, string name, params object[] parameters)
        {
            Function = function;
            Name = name;
            Parameters = parameters;
        }
    }
}
