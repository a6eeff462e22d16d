// Stand-in for Unity's Mesh, CombineInstance, BoneWeight and SkinQuality: the mesh keeps its vertex
// data (positions, triangles, uv, normals, colours, bind poses, bone weights), its arrays are copied
// in and out as Unity does, and CombineMeshes joins meshes for real (positions and normals through
// each instance's matrix, triangles offset by the vertices before them, bind poses appended and bone
// indices offset by the bind poses before them). Nothing is drawn. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed partial class Mesh : Object
    {
        private Vector3[] meshVertices = new Vector3[0];
        private int[] meshTriangles = new int[0];
        private Vector2[] meshUv = new Vector2[0];
        private Vector3[] meshNormals = new Vector3[0];
        private Color[] meshColors = new Color[0];
        private Matrix4x4[] meshBindposes = new Matrix4x4[0];
        private BoneWeight[] meshBoneWeights = new BoneWeight[0];

        public Vector3[] vertices { get { return Copy(meshVertices); } set { meshVertices = Copy(value); } }
        /// <summary>
        /// Setting triangles here accepts any indices. Unity logs an error and rejects a triangle
        /// array whose indices point past the vertex array.
        /// </summary>
        public int[] triangles { get { return Copy(meshTriangles); } set { meshTriangles = Copy(value); } }
        public Vector2[] uv { get { return Copy(meshUv); } set { meshUv = Copy(value); } }
        public Vector3[] normals { get { return Copy(meshNormals); } set { meshNormals = Copy(value); } }
        public Color[] colors { get { return Copy(meshColors); } set { meshColors = Copy(value); } }
        public Matrix4x4[] bindposes { get { return Copy(meshBindposes); } set { meshBindposes = Copy(value); } }
        public BoneWeight[] boneWeights { get { return Copy(meshBoneWeights); } set { meshBoneWeights = Copy(value); } }
        public int vertexCount { get { return meshVertices.Length; } }

        public void CombineMeshes(CombineInstance[] combine)
        {
            List<Vector3> v = new List<Vector3>();
            List<int> t = new List<int>();
            List<Vector2> u = new List<Vector2>();
            List<Vector3> n = new List<Vector3>();
            List<Color> c = new List<Color>();
            List<Matrix4x4> p = new List<Matrix4x4>();
            List<BoneWeight> w = new List<BoneWeight>();
            bool anyUv = false, anyNormals = false, anyColors = false, anyWeights = false;
            foreach (CombineInstance ci in combine)
            {
                anyUv |= ci.mesh.meshUv.Length > 0;
                anyNormals |= ci.mesh.meshNormals.Length > 0;
                anyColors |= ci.mesh.meshColors.Length > 0;
                anyWeights |= ci.mesh.meshBoneWeights.Length > 0;
            }
            foreach (CombineInstance ci in combine)
            {
                Mesh m = ci.mesh;
                int vertexOffset = v.Count, boneOffset = p.Count, count = m.meshVertices.Length;
                foreach (Vector3 x in m.meshVertices) { v.Add(ci.transform.MultiplyPoint(x)); }
                foreach (int i in m.meshTriangles) { t.Add(i + vertexOffset); }
                for (int i = 0; i < count; i++)
                {
                    if (anyUv) { u.Add(i < m.meshUv.Length ? m.meshUv[i] : Vector2.zero); }
                    if (anyNormals) { n.Add(i < m.meshNormals.Length ? ci.transform.MultiplyVector(m.meshNormals[i]).normalized : Vector3.zero); }
                    if (anyColors) { c.Add(i < m.meshColors.Length ? m.meshColors[i] : Color.white); }
                    if (anyWeights)
                    {
                        BoneWeight b = i < m.meshBoneWeights.Length ? m.meshBoneWeights[i] : new BoneWeight();
                        b.boneIndex0 += boneOffset;
                        b.boneIndex1 += boneOffset;
                        b.boneIndex2 += boneOffset;
                        b.boneIndex3 += boneOffset;
                        w.Add(b);
                    }
                }
                p.AddRange(m.meshBindposes);
            }
            meshVertices = v.ToArray();
            meshTriangles = t.ToArray();
            meshUv = u.ToArray();
            meshNormals = n.ToArray();
            meshColors = c.ToArray();
            meshBindposes = p.ToArray();
            meshBoneWeights = w.ToArray();
        }

        private static T[] Copy<T>(T[] source) { return source == null ? new T[0] : (T[])source.Clone(); }
    }

    public partial struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public partial struct BoneWeight
    {
        public int boneIndex0 { get; set; }
        public int boneIndex1 { get; set; }
        public int boneIndex2 { get; set; }
        public int boneIndex3 { get; set; }
    }

    /// <summary>
    /// Only Bone4 is defined here. Unity's enum also has Auto, Bone1 and Bone2.
    /// </summary>
    public enum SkinQuality { Bone4 = 4 }
}
