/*
 * A window menu entry holding text, an optional icon, a click action and optional predicates for
 * selected and enabled. Both constructors leave CustomRenderer null, so the window's default item
 * renderer draws it unless one is assigned.
 */
using System;
using UnityEngine;

namespace Forge
{
    public struct MenuItem
    {
        public MenuItem(string Text, Texture Icon, Action OnClick, Func<bool> OnSelect = null, Func<bool> OnEnable = null)
        {
            this.Icon = Icon;
            this.Text = Text;
            this.OnClick = OnClick;
            this.OnSelect = OnSelect;
            this.OnEnable = OnEnable;
            this.CustomRenderer = null;
        }

        public MenuItem(string Text, Action OnClick, Func<bool> OnSelect = null, Func<bool> OnEnable = null) : this(Text, null, OnClick, OnSelect, OnEnable) { }

        /// <summary>
        /// Predicates run on each read; a missing one means not selected and enabled.
        /// </summary>
        public bool Selected => OnSelect?.Invoke() ?? false;
        public bool Enabled => OnEnable?.Invoke() ?? true;

        public string Text;
        public Action OnClick;
        public Texture Icon;
        public Func<bool> OnSelect;
        public Func<bool> OnEnable;
        public WindowControlRenderer<MenuItem> CustomRenderer;
    }
}
