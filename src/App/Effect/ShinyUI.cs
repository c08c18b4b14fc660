/*
 * Applies the same shine to a UI Graphic's vertices. Each frame Start advances a timer and marks
 * the vertices dirty. The rebuild then runs ModifyMesh, which maps every vertex to a 0..1 position
 * along the rotated sweep axis and writes that position, the shine settings and the timer into uv1
 * with Shiny.PackToFloat.
 */
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace UnityGame.App.Effect
{
    public class ShinyUI : BaseMeshEffect
    {
        [SerializeField, Range(0, 360)] float _Rotation;

        float _Timer;

        [SerializeField]
        private float _Speed = 1;
        
        [SerializeField] 
        private float _Interval = 1;

        [SerializeField, Range(0, 1)]    private float _Width = 0.15f; // Default:0.15
        [SerializeField, Range(0.01f, 1)]    private float _Softness   = 1.0f;  // Default:1
        [SerializeField, Range(0, 1)]    private float _Brightness = 1.0f;  // Default:1
        [SerializeField, Range(0, 1)]    private float _Highlight  = 1.0f;  // Default:1

        protected override void Start()
        {
            base.Start();

            this.UpdateAsObservable()
                .Subscribe(_ =>
                {
                    // Cycles over _Interval + 1 units: with _Speed 1 and _Interval 1 the timer
                    // runs 0..2 every two seconds, and because ModifyMesh clamps it to 1, the
                    // second half holds still.
                    _Timer = Mathf.Repeat(_Timer + Time.deltaTime * _Speed, _Interval + 1);
                    graphic.SetVerticesDirty();
                });
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            var rect = graphic.rectTransform.rect;

            // Unifiyなので１個の値を算出。Vector2の割に全体も同じだからUIVertexである必要も無いのだけど
            var vertex = new UIVertex();

            var pivot = new Vector3(0.5f, 0.5f, 0);
            var scale = new Vector3(1 / rect.width, 1 / rect.height, 1);
            // Scales by the rect size first, then rotates and shifts by 0.5, so a rect centred on
            // its pivot maps to 0..1.
            var mat = Matrix4x4.TRS(pivot, Quaternion.Euler(0f, 0f, _Rotation), scale);

            for (int i = 0; i < vh.currentVertCount; i++)
            {
                // 四隅の色は(0, 0, 0, 0)なのでUV情報頂点カラーで上書きする
                vh.PopulateUIVertex(ref vertex, i);
                var pos = (Vector2)(mat * new Vector4(vertex.position.x, vertex.position.y, vertex.position.z, 1));
                vertex.uv1.x = Shiny.PackToFloat(Mathf.Clamp01(pos.y), _Softness, _Width, _Brightness);
                vertex.uv1.y = Shiny.PackToFloat(Mathf.Clamp01(_Timer), _Highlight);
                vh.SetUIVertex(vertex, i);
            }
        }
    }
}
