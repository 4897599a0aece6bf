/*
 * Owns one GameObject whose MeshFilter and MeshRenderer draw a single shared Mesh using the atlas
 * material. UpdateDisplay must be called whenever the slots change: it writes each slot's four
 * corners, UVs and two triangles into reused arrays, then hands them to the mesh. The slot, vertex
 * and triangle fields only carry per-iteration state between loop steps and are not meaningful
 * outside UpdateDisplay.
 */
using DragonBonesFlash.Textures;
using UnityEngine;

namespace DragonBonesFlash
{
    /*
    * A Armature Display for Unity
    */
    public class UnityArmatureDisplay
    {
        /// <summary>
        /// Exposes the GameObject created by the constructor, so callers can parent or position it;
        /// assigning a new object does not move the mesh components to it.
        /// </summary>
        public GameObject Display
        {
            get
            {
                return _display;
            }
            set
            {
                _display = value;
            }
        }

        /* Mesh of a Unity Object*/
        private Mesh mesh;
        private MeshFilter filter;
        private GameObject _display;

        private Vector3[] _vertices;
        private Vector2[] _uvs;
        private int[] _triangles;

        private Slot _slot;

        private float[] _slotVertices;

        private float[] _slotUVs;

        private int _vertexIndex;
        private int _triangleIndex;

        /// <summary>
        /// Total triangle indices for the current call: six per slot, two triangles of three
        /// indices each.
        /// </summary>
        private int _triangleCount;

        /// <summary>
        /// The buffers start null so the first UpdateDisplay call sizes them from its slot count.
        /// </summary>
        public UnityArmatureDisplay(TextureAtlas atlas)
        {
            _display = new GameObject();
            filter = _display.AddComponent<MeshFilter>();
            _display.AddComponent<MeshRenderer>();

            mesh = new Mesh();
            filter.sharedMesh = mesh;
            _display.GetComponent<Renderer>().sharedMaterial = atlas.Material;

            _vertices = null;
            _uvs = null;
            _triangles = null;
        }

        private Color32[] colors = null;

        public void UpdateDisplay(System.Collections.Generic.List<Slot> slotList)
        {
            mesh.Clear();

            _vertexIndex = 0;
            _triangleIndex = 0;
            // With 3 slots this is 18.
            _triangleCount = slotList.Count * 6;

            // The arrays are built only on the first call, so their length stays fixed by that
            // call's slot count and later calls reuse them.
            if ((_vertices == null) && (_uvs == null) && (_triangles == null))
            {
                _vertices = new Vector3[slotList.Count * 4];
                _uvs = new Vector2[slotList.Count * 4];
                _triangles = new int[_triangleCount];
            }

            //Fill vertices
            for (int i = 0; i < slotList.Count; i++)
            {

                // Walks the list backwards, so vertex block i belongs to the slot counted from the
                // end.
                _slot = slotList[slotList.Count - i - 1];

                // A slot without a display gets degenerate triangles, so nothing of it is drawn;
                // its vertices and UVs keep whatever the arrays already held.
                if (_slot.getDisplay() == null)
                {
                    System.Array.Clear(_triangles, _triangleCount - (i + 1) * 6, 6);
                    continue;
                }

                // The display supplies eight floats per array: four x,y pairs, one for each quad
                // corner.
                _slotVertices = (_slot.getDisplay() as UnityBoneDisplay).Vetices;
                _slotUVs = (_slot.getDisplay() as UnityBoneDisplay).UVs;

                _vertexIndex = i * 4;
                // Added to _triangleCount this is the slot's own list index times six: with 3
                // slots, i=0 (last slot) gives 18-6=12 and i=2 gives 0, so triangles follow list
                // order while vertices are reversed.
                _triangleIndex = -(i + 1) * 6;

                // Positions are scaled down by 100.
                _vertices[_vertexIndex].x = _slotVertices[0] / 100f;
                _vertices[_vertexIndex].y = _slotVertices[1] / 100f;
                // Depth is the negated z order times 0.001: z order 3 gives -0.003.
                _vertices[_vertexIndex].z = -_slot.getZOrder() * 0.001f;

                _vertices[_vertexIndex + 1].x = _slotVertices[2] / 100f;
                _vertices[_vertexIndex + 1].y = _slotVertices[3] / 100f;
                _vertices[_vertexIndex + 1].z = -_slot.getZOrder() * 0.001f;

                _vertices[_vertexIndex + 2].x = _slotVertices[4] / 100f;
                _vertices[_vertexIndex + 2].y = _slotVertices[5] / 100f;
                _vertices[_vertexIndex + 2].z = -_slot.getZOrder() * 0.001f;

                _vertices[_vertexIndex + 3].x = _slotVertices[6] / 100f;
                _vertices[_vertexIndex + 3].y = _slotVertices[7] / 100f;
                _vertices[_vertexIndex + 3].z = -_slot.getZOrder() * 0.001f;

                _uvs[_vertexIndex].x = _slotUVs[0];
                _uvs[_vertexIndex].y = _slotUVs[1];

                _uvs[_vertexIndex + 1].x = _slotUVs[2];
                _uvs[_vertexIndex + 1].y = _slotUVs[3];

                _uvs[_vertexIndex + 2].x = _slotUVs[4];
                _uvs[_vertexIndex + 2].y = _slotUVs[5];

                _uvs[_vertexIndex + 3].x = _slotUVs[6];
                _uvs[_vertexIndex + 3].y = _slotUVs[7];

                // Corners 0,1,2 and 2,3,0 split the quad into two triangles sharing the 0–2
                // diagonal.
                _triangles[_triangleCount + _triangleIndex] = _vertexIndex;
                _triangles[_triangleCount + _triangleIndex + 1] = (_vertexIndex + 1);
                _triangles[_triangleCount + _triangleIndex + 2] = _vertexIndex + 2;
                _triangles[_triangleCount + _triangleIndex + 3] = _vertexIndex + 2;
                _triangles[_triangleCount + _triangleIndex + 4] = _vertexIndex + 3;
                _triangles[_triangleCount + _triangleIndex + 5] = _vertexIndex + 0;
            }

            // Every vertex is opaque white, and the colour array, like the others, is built once
            // with the first call's length.
            if (colors == null)
            {

                colors = new Color32[slotList.Count * 4];

                Color32 color;

                color.a = 255;
                color.r = 255;
                color.g = 255;
                color.b =255;
                        
                for (int i = 0; i < slotList.Count * 4;i++)
                {
                    colors[i] =color;
                }
            }

            // Vertices are assigned before triangles so the new indices refer to vertices the
            // cleared mesh already holds.
            mesh.vertices = _vertices;
            mesh.uv = _uvs;
            mesh.triangles = _triangles;
            mesh.colors32 = colors;

        }

    }
}
