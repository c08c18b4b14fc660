// Part of the plain Unity engine stand-in: uGUI's Graphic, Image and Text (hold their values; the mesh is a quad of the rect, passed through the mesh effects).
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_Material;
        [System.NonSerialized] private UnityAction _OnDirtyLayout;
        [System.NonSerialized] private UnityAction _OnDirtyVertices;
        [System.NonSerialized] private UnityAction _OnDirtyMaterial;
        [System.NonSerialized] private List<UIVertex> _Built;

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color == value) return;
                m_Color = value;
                SetVerticesDirty();
            }
        }

        /// <summary>
        /// A material left unset reads as null here; Unity's getter falls back to the graphic's
        /// default material.
        /// </summary>
        public virtual Material material
        {
            get { return m_Material; }
            set
            {
                if (m_Material == value) return;
                m_Material = value;
                SetMaterialDirty();
            }
        }

        public RectTransform rectTransform
        {
            get { return GetComponent<RectTransform>(); }
        }

        // Host-facing: the vertices built by the last rebuild (after every mesh effect ran).
        public IReadOnlyList<UIVertex> builtVertices
        {
            get { return _Built ?? (IReadOnlyList<UIVertex>)System.Array.Empty<UIVertex>(); }
        }

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        public virtual void SetLayoutDirty()
        {
            if (!IsActive()) return;
            _OnDirtyLayout?.Invoke();
        }

        // Unity rebuilds a dirty graphic before the canvas draws; here it is rebuilt at once.
        public virtual void SetVerticesDirty()
        {
            if (!IsActive()) return;
            _OnDirtyVertices?.Invoke();
            Rebuild();
        }

        public virtual void SetMaterialDirty()
        {
            if (!IsActive()) return;
            _OnDirtyMaterial?.Invoke();
        }

        public void RegisterDirtyLayoutCallback(UnityAction action) { _OnDirtyLayout += action; }
        public void UnregisterDirtyLayoutCallback(UnityAction action) { _OnDirtyLayout -= action; }
        public void RegisterDirtyVerticesCallback(UnityAction action) { _OnDirtyVertices += action; }
        public void UnregisterDirtyVerticesCallback(UnityAction action) { _OnDirtyVertices -= action; }
        public void RegisterDirtyMaterialCallback(UnityAction action) { _OnDirtyMaterial += action; }
        public void UnregisterDirtyMaterialCallback(UnityAction action) { _OnDirtyMaterial -= action; }

        protected override void OnEnable()
        {
            SetAllDirty();
        }

        /// <summary>
        /// Image and Text also use this plain quad here; in Unity, Image builds its mesh from the
        /// sprite, and from fillAmount when filled, and Text builds one quad per character.
        /// </summary>
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            var rt = rectTransform;
            var r = rt == null ? new Rect(0, 0, 0, 0) : rt.rect;
            Color32 c = color;
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0, 0));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1, 1));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1, 0));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        private void Rebuild()
        {
            var vh = new VertexHelper();
            OnPopulateMesh(vh);
            foreach (var effect in GetComponents<BaseMeshEffect>())
            {
                if (effect.IsActive()) effect.ModifyMesh(vh);
            }
            _Built = vh.Vertices;
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                if (m_Sprite == value) return;
                m_Sprite = value;
                SetAllDirty();
            }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set
            {
                var v = Mathf.Clamp01(value);
                if (m_FillAmount == v) return;
                m_FillAmount = v;
                SetVerticesDirty();
            }
        }

        // The rect takes the sprite's pixel size (one canvas unit per sprite pixel at the default pixels per unit).
        public void SetNativeSize()
        {
            if (m_Sprite == null) return;
            rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
            SetAllDirty();
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                var v = value ?? "";
                if (m_Text == v) return;
                m_Text = v;
                SetVerticesDirty();
            }
        }
    }
}
