/*
 * Draws a sprite as its own mesh and animates a shine across it. Start copies the sprite's
 * texture, vertices, UVs and triangles into a new Mesh and works out each vertex's 0..1 position
 * along the rotated sweep axis. Every frame it then packs that position, the shine settings and a
 * looping timer into the mesh's second UV channel. ShinyUI reuses PackToFloat, so both encode
 * values the same way.
 */
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace UnityGame.App.Effect
{
    [ExecuteInEditMode]
    public class Shiny : MonoBehaviour
    {
        /// <summary>
        /// Read once in Start, so it must be assigned before then; a later assignment through
        /// MainTex changes nothing.
        /// </summary>
        [SerializeField] private Sprite _MainTex;
        
        /// <summary>
        /// Only read in Start, so changing it later does not turn the sweep.
        /// </summary>
        [SerializeField, Range(0, 360)] float _Rotation;

        [SerializeField, Range(0, 1)]    private float _Width      = 0.15f; // Default:0.15
        [SerializeField, Range(0.01f, 1)]    private float _Softness   = 1.0f;  // Default:1
        [SerializeField, Range(0, 1)]    private float _Brightness = 1.0f;  // Default:1
        [SerializeField, Range(0, 1)]    private float _Highlight  = 1.0f;  // Default:1

        /// <summary>
        /// 画像のスプライト
        /// </summary>
        public Sprite MainTex
        {
            set { _MainTex = value; }
        }
        
        void Start()
        {
            // テクスチャ設定
            var renderer = GetComponent<MeshRenderer>();

            var props = new MaterialPropertyBlock();
            props.SetTexture ("_MainTex", _MainTex.texture);
            renderer.SetPropertyBlock(props);
            
            // BPSで座標反映
            var mesh = new Mesh();
            mesh.vertices = _MainTex.vertices.Select(x => new Vector3(x.x, x.y)).ToArray();
            mesh.uv = _MainTex.uv;
            mesh.triangles = _MainTex.triangles.Select(x => (int) x).ToArray();
            var nomalizedPos = new float[mesh.vertices.Length];
            var pos = new Vector3(0.5f, 0.5f);
            // Rotates about (0.5, 0.5): at 90 degrees the vertex (1, 0.5) maps to (0.5, 1), giving
            // position 1.
            var mat = Matrix4x4.TRS(pos, Quaternion.Euler(0f, 0f, _Rotation), Vector3.one)
                            * Matrix4x4.Translate(-pos);

            Enumerable.Range(0, mesh.vertices.Length).ToList().ForEach(i =>
            {
                nomalizedPos [i] = Mathf.Clamp01((mat * new Vector4 (mesh.vertices [i].x, mesh.vertices [i].y, mesh.vertices [i].z, 1)).y);
            });

            // あとは巻き上げるだけ
            var uv2 = new Vector2[mesh.vertices.Length];
            
            float timer = 0.0f;
            this.UpdateAsObservable()
                .Subscribe(_ =>
                {
                    // Wraps into [0, 1): 0.9 plus a 0.2 s frame gives 0.1.
                    timer = Mathf.Repeat (timer + Time.deltaTime, 1f);
                    
                    Enumerable.Range(0, mesh.vertices.Length).ToList().ForEach(i =>
                    {
                        uv2[i].x = PackToFloat(nomalizedPos[i], _Softness, _Width, _Brightness);
                        uv2[i].y = PackToFloat(timer, _Highlight);
                    });
                    
                    // Assigning the array again is what pushes the new values to the mesh.
                    mesh.uv2 = uv2;
                });
            
            // sharedMesh is set to the generated mesh, which belongs to this component alone and
            // goes with it.
            GetComponent<MeshFilter>().sharedMesh = mesh;
            this.OnDestroyAsObservable().Subscribe(_ => DestroyImmediate(mesh));

        }

        public static float PackToFloat (float x, float y, float z, float w)
        {
            // Quantizes each 0..1 input to 6 bits and stacks them into 24 bits, which a float
            // holds exactly; x=1, y=1, z=0.15, w=1 gives 16556031. An input above 1 spills into
            // the next field.
            return ((Mathf.FloorToInt (w * 63) << 18) + (Mathf.FloorToInt (z * 63) << 12) + (Mathf.FloorToInt (y * 63) << 6) + Mathf.FloorToInt (x * 63));
        }

        public static float PackToFloat (float x, float y)
        {
            // Two 12-bit fields, also within 24 bits: x=0.5, y=1 gives 4095<<12 plus 2047, which
            // is 16775167.
            return ((Mathf.FloorToInt (y * 4095) << 12) + (Mathf.FloorToInt (x * 4095)));
        }
    }
}
