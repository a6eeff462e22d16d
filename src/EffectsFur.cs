/*
 * Builds, once per frame as needed, a single skinned clothing mesh from a list of clothing roots
 * and a fur mesh of stacked shell copies of the character mesh, both following the character's
 * bones. ClothingCheck compares the list with the names cached in clothingElementsLast and, on a
 * change, calls ClothingUpdate. ClothingUpdate merges each piece's one skinned child mesh, with
 * bone indices remapped by name and UVs moved into an atlas cell, and marks body vertices hidden
 * by each piece's cut map. It then trims fully hidden triangles from the body and calls FurUpdate.
 * The flags in cutVertexCharacter are written by ClothingUpdate and read by IndiceRemoveTriangles
 * and FurUpdate, and both generated objects are siblings of this one under its parent.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectsFur : MonoBehaviour
{
    // SUMMARY
    //
    // Requires: SkinnedMeshRenderer on the enitiy, preferly in its own/top entity when used with clothes atlas.
    // Base vertex color indicates shell amount. Multiple children with this script requires unique species' (skeletons).

    // FEATURES
    //
    // Clothing atlas that allows for dynamic general purpose clothing in one draw

    public bool isFurActive = true;
    /// <summary>
    /// Number of shell copies of the body mesh in the fur mesh. Shell k (0-based) gets vertex alpha
    /// (k+1)/shellsAmount, so 5 shells give 0.2, 0.4, 0.6, 0.8 and 1.0. With zero, FurUpdate makes
    /// the fur child but assigns it no mesh.
    /// </summary>
    public byte shellsAmount = 5;
    public Material shellsMaterial;
    /// <summary>
    /// Sampled at each body vertex's UV to seed the fur vertex colors. Its blue channel decides
    /// which fur triangles survive the final trim, and its green and alpha are overwritten. Without
    /// it every color stays zero, so the trim removes every fur triangle.
    /// </summary>
    public Texture2D vertexMap;
    public Material clothingAtlasMaterial;
    /// <summary>
    /// Cells along each side of the square clothing atlas. Each piece's UVs are scaled by
    /// 1/clothingAtlasSide into the cell its EffectsCloth names.
    /// </summary>
    public int clothingAtlasSide = 4;
    /// <summary>
    /// Applied to the fur renderer's own material instance, so the shared shellsMaterial asset
    /// keeps its queue.
    /// </summary>
    public int renderQueue = 3000;
    /// <summary>
    /// Roots of clothing pieces. A piece is combined only when its root has exactly one direct
    /// child with a SkinnedMeshRenderer and a mesh. An EffectsCloth on the root supplies the atlas
    /// cell and the cut map, and empty slots are skipped.
    /// </summary>
    public GameObject[] clothingReference;

    /// <summary>
    /// Piece names per slot, kept parallel to clothingReference, so ClothingCheck can see a slot
    /// being swapped without the list changing length.
    /// </summary>
    private string[] clothingElementsLast;
    /// <summary>
    /// Body triangles captured on the first rebuild. Every later trim starts from this full set
    /// rather than from the already-trimmed mesh, so removing a piece brings back the triangles it
    /// hid.
    /// </summary>
    private int[] backupTriangles;
    /// <summary>
    /// One flag per body vertex, true when a clothing cut map hides it. It stays null until the
    /// first piece is processed, and FurUpdate turns it into the green vertex channel.
    /// </summary>
    private bool[] cutVertexCharacter;
    private bool[] cutGreen;
    /// <summary>
    /// List length seen last frame, so that resizing the list in the inspector is detected.
    /// </summary>
    private int clothingReferenceLengthLast;
    private GameObject clothChild;
    private SkinnedMeshRenderer clothChildSkinnedMesh;
    private bool isInitDone;
    /// <summary>
    /// Sized to the list length on each rebuild, but only the first bankedMeshCounter entries are
    /// filled, since skipped pieces leave no gap.
    /// </summary>
    private CombineInstance[] bankMesh;
    /// <summary>
    /// Set once FurUpdate has built fur. FurCheck builds only while it is false, and disabling fur
    /// clears it so that enabling fur again rebuilds.
    /// </summary>
    private bool isMeshInit;
    private GameObject furChild;
    /// <summary>
    /// Combined fur mesh owned by this component. It is destroyed before each replacement.
    /// </summary>
    private Mesh furMesh;
    private SkinnedMeshRenderer skinnedMeshRenderer;
    /// <summary>
    /// Copied from this object in FurUpdate; RenderSafe puts every renderer it touches on this
    /// layer.
    /// </summary>
    private int layer;

    private void ClothingCheck()
    {
        bool updateClothing = false, soleChange = false;
        // Resizing to a non-empty list re-caches every name and forces a rebuild. Resizing to zero
        // does neither.
        if (clothingReference.Length != clothingReferenceLengthLast)
        {
            clothingReferenceLengthLast = clothingReference.Length;
            if (clothingReference.Length > 0) // while changing list length
            {
                ClothingElementsLast();
                updateClothing = true;
            }
        }
        for (int i = 0; i < clothingReference.Length; i++)
        {
            if (clothingReference[i])
            {
                // Stops at the first renamed slot. Further swaps made in the same frame are caught
                // on later frames, each causing another rebuild.
                if (clothingReference[i].name != clothingElementsLast[i])
                {
                    updateClothing = true;
                    clothingElementsLast[i] = clothingReference[i].name;
                    break;
                }
            }
            else
            {
                // A slot that just became empty sets soleChange, so the rebuild runs even when no
                // piece is left and the old clothing child is removed.
                if (clothingElementsLast[i] != null)
                {
                    clothingElementsLast[i] = null;
                    updateClothing = true;
                    soleChange = true;
                }
            }
        }
        bool checkAnyTrue = false;
        if (updateClothing)
        {
            // A rename triggers a rebuild only when at least one slot still holds a piece.
            for (int i = 0; i < clothingReference.Length; i++)
            {
                if (clothingReference[i])
                {
                    checkAnyTrue = true;
                }
            }
        }
        if (checkAnyTrue || soleChange)
        {
            ClothingUpdate();
        }
    }

    private void ClothingElementsLast()
    {
        clothingElementsLast = new string[clothingReference.Length];
        for (int i = 0; i < clothingReference.Length; i++)
        {
            if (clothingReference[i])
            {
                clothingElementsLast[i] = clothingReference[i].name;
            }
        }
    }

    /// <summary>
    /// Sets every flag to the given value; a null array, before the first build, is left alone.
    /// </summary>
    private void PopulateCutArray(bool[] array, bool value)
    {
        if (array != null)
        {
            for (int i = 0; i < array.Length; i++)
            {
                array[i] = value;
            }
        }
    }

    // Whiteout = indicesSubtractMap
    private void IndiceOptimizeCharacter()
    {
        // Makes a new body mesh from the current mesh's vertex data plus the untrimmed
        // backupTriangles, removes the hidden triangles, and puts the result on the character's
        // renderer.
        Mesh characterBankedMesh = GetComponent<SkinnedMeshRenderer>().sharedMesh;
        Mesh characterOptimized = new Mesh();
        characterOptimized.vertices = characterBankedMesh.vertices;
        characterOptimized.triangles = backupTriangles; // feed indices
        characterOptimized.uv = characterBankedMesh.uv;
        characterOptimized.normals = characterBankedMesh.normals;
        characterOptimized.bindposes = characterBankedMesh.bindposes;
        characterOptimized.boneWeights = characterBankedMesh.boneWeights;
        characterOptimized.name = "body";
        characterOptimized.triangles = IndiceRemoveTriangles(characterOptimized.triangles);
        GetComponent<SkinnedMeshRenderer>().sharedMesh = characterOptimized;
        GetComponent<SkinnedMeshRenderer>().quality = SkinQuality.Bone4;
    }

    /// <summary>
    /// Drops a triangle only when all three of its vertices are cut. Triangle (4,5,6) with flags
    /// true, true, false stays. The loop runs from the last triangle so that RemoveRange never
    /// shifts triangles not yet visited.
    /// </summary>
    private int[] IndiceRemoveTriangles(int[] triangles)
    {
        List<int> triangleList = new List<int>(triangles);
        int triCount = triangleList.Count / 3;
        for (int i = triCount-1;  i >= 0; i--)
        {
            bool a = cutVertexCharacter[triangleList[i *3]];
            bool b = cutVertexCharacter[triangleList[i*3+1]];
            bool c = cutVertexCharacter[triangleList[i*3+2]];
            if (a && b && c)
            {
                triangleList.RemoveRange(i*3,3);
            }
        }
        return triangleList.ToArray();
    }

    private void ClothingUpdate()
    {
        if (clothChild)
        {
            // Frees the previous combined clothing mesh before its object goes, since destroying
            // the object leaves the mesh asset.
            Destroy(clothChildSkinnedMesh.sharedMesh); // the clothes mesh made below for the old child
        }
        Destroy(clothChild);
        bool clothingHasElementsOnCharacter = false;
        bankMesh = new CombineInstance[clothingReference.Length];
        // Clears the flags of the previous build before the current pieces mark vertices again.
        PopulateCutArray(cutVertexCharacter, false);
        if (!isInitDone)
        {
            isInitDone = true;
            // Captured only once, while the body mesh still has all its triangles, before any trim
            // replaces it.
            backupTriangles = GetComponent<SkinnedMeshRenderer>().sharedMesh.triangles;
        }
        if (clothingReference.Length > 0)
        {
            GameObject meshAsGameObject;
            uint bankedMeshCounter = 0; 
            // Maps each character bone name to its index in the character's bones array; clothing
            // bones are matched to it by name.
            Dictionary<string, int> boneIndexing = new Dictionary<string, int>();
            Transform[] characterBones = GetComponent<SkinnedMeshRenderer>().bones;
            for (int i = 0; i < characterBones.Length; i++)
            {
                boneIndexing.Add(characterBones[i].name, i);
            }
            for (int i = 0; i < clothingReference.Length; i++)
            {
                if (clothingReference[i])
                {
                    meshAsGameObject = clothingReference[i]; // __ALWAYS ROOT__
                    if (!clothingHasElementsOnCharacter)
                    {
                        clothingHasElementsOnCharacter = true;
                        // The clothing child is created lazily at the first non-empty slot, so a
                        // list with only empty slots leaves no clothing object.
                        clothChild = new GameObject();
                        clothChild.name = "__"+name+"_clothing";
                        clothChild.transform.parent = transform.parent;
                        SkinnedMeshRenderer r = clothChild.AddComponent<SkinnedMeshRenderer>();
                        RenderSafe(r);
                        clothChildSkinnedMesh = clothChild.GetComponent<SkinnedMeshRenderer>();
                        // Shares the character's bones, so the merged clothing deforms with the
                        // same skeleton.
                        clothChildSkinnedMesh.bones = GetComponent<SkinnedMeshRenderer>().bones;
                        clothChildSkinnedMesh.quality = SkinQuality.Bone4; // pipeline allowence NOTE

                        // Recreated on each rebuild at the body's vertex count, so the flags
                        // always match the body mesh.
                        cutVertexCharacter = new bool[GetComponent<SkinnedMeshRenderer>().sharedMesh.vertexCount];

                        if (clothingAtlasMaterial)
                        {
                            clothChild.GetComponent<Renderer>().material = clothingAtlasMaterial;
                        }
                        else
                        {
                            Debug.Log("No clothing material found in " + name + ", clothes will be pink");
                        }
                    }
                    Texture2D whiteoutTexture = null;
                    if (clothingReference[i].GetComponent<EffectsCloth>() != null)
                    {
                        if (clothingReference[i].GetComponent<EffectsCloth>().indicesSubtractMap != null)
                        {
                            whiteoutTexture = (Texture2D)clothingReference[i].GetComponent<EffectsCloth>().indicesSubtractMap;
                            Vector2[] characterUV = GetComponent<SkinnedMeshRenderer>().sharedMesh.uv;
                            for (int j = 0; j < cutVertexCharacter.Length; j++)
                            {
                                // A body vertex counts as hidden when the cut map's alpha at its
                                // UV is below 1; only fully opaque texels keep it. Reading pixels
                                // needs the texture to be readable.
                                if (whiteoutTexture.GetPixelBilinear(characterUV[j].x, characterUV[j].y).a < 1f)
                                {
                                    cutVertexCharacter[j] = true;
                                }
                            }
                        }
                        else
                        {
                            Debug.LogWarning("No Texture was found in EffectsCloth-component for "+clothingReference[i].name+", unable to gain optimization.");
                        }
                    }
                    else
                    {
                        Debug.LogWarning("No EffectsCloth-component was found in root of "+clothingReference[i].name+", unable to gain optimization.");
                    }
                    if (clothingReference[i].transform.childCount > 0)
                    {
                        SkinnedMeshRenderer bank = new SkinnedMeshRenderer();
                        // Counts only direct children with a skinned mesh; the last one found is
                        // kept in bank.
                        byte usableChildrenOfClothingItem = 0; // no support for multi levels
                        for (int j = 0; j < clothingReference[i].transform.childCount; j++)
                        {
                            if (clothingReference[i].transform.GetChild(j).GetComponent<SkinnedMeshRenderer>() && clothingReference[i].transform.GetChild(j).GetComponent<SkinnedMeshRenderer>().sharedMesh)
                            {
                                bank = clothingReference[i].transform.GetChild(j).GetComponent<SkinnedMeshRenderer>();
                                usableChildrenOfClothingItem++;
                            }
                        }
                        // Both zero and several usable children take the skip branch below.
                        if (usableChildrenOfClothingItem == 1)
                        {
                            Vector3[] mVertices = bank.sharedMesh.vertices;
                            int[] mTriangles = bank.sharedMesh.triangles;
                            Vector2[] mUv = bank.sharedMesh.uv;
                            Vector3[] mNormals = bank.sharedMesh.normals;
                            BoneWeight[] mBoneWeights = bank.sharedMesh.boneWeights;
                            // Bind poses come from the character mesh, because the loop below
                            // rewrites every bone index into the character's bone order.
                            Matrix4x4[] mBindposes = GetComponent<SkinnedMeshRenderer>().sharedMesh.bindposes;

                            string boneIssues = string.Empty;
                            // Example: a piece vertex weighted to its bone 2, named like character
                            // bone 7, gets index 7. An unknown name is added with index 0, so it
                            // is warned about once per rebuild and then reused without another
                            // warning.
                            for (int j = 0; j < mBoneWeights.Length; j++)
                            {
                                string bone0 = bank.bones[mBoneWeights[j].boneIndex0].name;
                                string bone1 = bank.bones[mBoneWeights[j].boneIndex1].name;
                                string bone2 = bank.bones[mBoneWeights[j].boneIndex2].name;
                                string bone3 = bank.bones[mBoneWeights[j].boneIndex3].name;
                                foreach (string bone in new[] { bone0, bone1, bone2, bone3 })
                                {
                                    if (!boneIndexing.ContainsKey(bone))
                                    {
                                        boneIssues += bone + " is not a bone of " + name + ", its weights go to the first bone\n";
                                        boneIndexing.Add(bone, 0);
                                    }
                                }
                                mBoneWeights[j].boneIndex0 = boneIndexing[bone0];
                                mBoneWeights[j].boneIndex1 = boneIndexing[bone1];
                                mBoneWeights[j].boneIndex2 = boneIndexing[bone2];
                                mBoneWeights[j].boneIndex3 = boneIndexing[bone3];
                            }
                            if (boneIssues.Length > 0)
                            {
                                boneIssues = string.Format("BoneIndexing issue(s):\n{0}", boneIssues);
                                boneIssues += "\nReflection: Was the jointnames altered at some point?\n\n";
                                Debug.LogWarning(boneIssues);
                            }

                            EffectsCloth ef = clothingReference[i].GetComponent<EffectsCloth>();
                            if (ef != null) // without it (warned above) the piece keeps its own uvs
                            {
                                // atlasX counts columns from 1 at the left and atlasY rows from 1
                                // at the top. With side 4, atlasX 2 and atlasY 1, delta is (1,3),
                                // and a UV of (0.5,0.5) becomes (1.5,3.5)/4 = (0.375,0.875).
                                Vector2 deltaUV = new Vector2(ef.atlasX - 1, clothingAtlasSide - ef.atlasY);
                                float inverseAtlasSide = 1f / clothingAtlasSide;
                                for (int j = 0; j < mUv.Length; j++) // conform all uvs to the atlas 
                                {
                                    mUv[j] = (mUv[j] + deltaUV) * inverseAtlasSide;
                                }
                            }

                            Mesh me = new Mesh();
                            me.vertices = mVertices;
                            me.triangles = mTriangles;
                            me.uv = mUv;
                            me.normals = mNormals;
                            me.bindposes = mBindposes;
                            me.boneWeights = mBoneWeights;
                            // Uses the counter rather than i, so combined pieces are packed at the
                            // front of bankMesh.
                            bankMesh[bankedMeshCounter].mesh = me;
                            bankMesh[bankedMeshCounter].transform = Matrix4x4.identity;
                            bankedMeshCounter++;
                        }
                        else
                        {
                            Debug.Log("To many children with skin in " + meshAsGameObject.name + ", skipping piece");
                        }
                    }
                    else
                    {
                        Debug.Log("Clothing feature requires a/the skinned mesh to be inside a child, skipping "+meshAsGameObject.name);
                    }
                }
            }
            if (bankedMeshCounter > 0)
            {
                // Copies only the filled entries, since the rest have no mesh.
                CombineInstance[] inst = new CombineInstance[bankedMeshCounter];
                for (int i = 0; i < bankedMeshCounter; i++)
                {
                    inst[i] = bankMesh[i];
                }
                clothChildSkinnedMesh.sharedMesh = new Mesh();
                clothChildSkinnedMesh.sharedMesh.name = "clothes";
                // Identity transforms keep the pieces in the character's space. The temporary
                // per-piece meshes are destroyed once merged.
                clothChildSkinnedMesh.sharedMesh.CombineMeshes(inst);
                for (int i = 0; i < bankedMeshCounter; i++)
                {
                    Destroy(inst[i].mesh);
                }
                // 65536 is the vertex limit of a 16-bit index buffer.
                if (clothChildSkinnedMesh.sharedMesh.vertexCount > 65536)
                {
                    Debug.Log("<UInt16>::max() --> To many vertices in [" + clothChild.name + "], use less clothes");
                }
                // Every piece shares the character's bind poses, so the modulo folds any index
                // offset by a multiple of their count back into range: with 8 bind poses, 9
                // becomes 1.
                clothChildSkinnedMesh.sharedMesh.bindposes = GetComponent<SkinnedMeshRenderer>().sharedMesh.bindposes;
                int bindposesLength = clothChildSkinnedMesh.sharedMesh.bindposes.Length;
                BoneWeight[] boneWeights = clothChildSkinnedMesh.sharedMesh.boneWeights;


                for (int i = 0; i < boneWeights.Length; i++)
                {
                    boneWeights[i].boneIndex0 = boneWeights[i].boneIndex0 % bindposesLength;
                    boneWeights[i].boneIndex1 = boneWeights[i].boneIndex1 % bindposesLength;
                    boneWeights[i].boneIndex2 = boneWeights[i].boneIndex2 % bindposesLength;
                    boneWeights[i].boneIndex3 = boneWeights[i].boneIndex3 % bindposesLength;
                }
                clothChildSkinnedMesh.sharedMesh.boneWeights = boneWeights;
            }
            // The body is trimmed and the fur rebuilt even when no piece combined, so the fur
            // picks up the new cut flags.
            IndiceOptimizeCharacter();
            FurUpdate();
        }
    }

    /// <summary>
    /// Turns off shadows and reflection and light probes, and moves the renderer onto the stored
    /// layer.
    /// </summary>
    private void RenderSafe(Renderer rend)
    {
        rend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        rend.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;
        rend.receiveShadows = false;
        rend.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
        rend.gameObject.layer = layer;
    }

    //--------------------------------------------

    private void FurCheck()
    {
        // Fur is built only while isMeshInit is false. Later changes to the shell settings show
        // after the next clothing rebuild, or after toggling isFurActive off and on.
        if (isFurActive)
        {
            if (!isMeshInit && GetComponent<SkinnedMeshRenderer>() != null)
            {
                FurUpdate();
            }
        }
        else
        {
            if (furChild)
            {
                Destroy(furChild);
                isMeshInit = false;
            }
        }
    }

    private void FurUpdate()
    {
        // Rebuilding replaces the whole fur child rather than updating it.
        Destroy(furChild);
        isMeshInit = true;
        // Refreshed here, before the RenderSafe calls below use it.
        layer = transform.gameObject.layer;
        string furName = "__" + name + "_fur";
        furChild = new GameObject(furName);
        furChild.transform.parent = transform.parent;
        SkinnedMeshRenderer furChildSkinnedMesh = furChild.AddComponent<SkinnedMeshRenderer>();
        //--------------------------------------------
        furChildSkinnedMesh.material = shellsMaterial;
        // Reading material gives this renderer its own copy, so the queue change stays off the
        // shared asset.
        furChildSkinnedMesh.material.renderQueue = renderQueue;
        //------------- different chars in diff instances, avaiable anywhere
        skinnedMeshRenderer = GetComponent<SkinnedMeshRenderer>(); // char
        // Shares the character's bones, so the shells follow the same skeleton.
        furChildSkinnedMesh.bones = skinnedMeshRenderer.bones; // copy reference to chg
        //---------------
        RenderSafe(GetComponent<Renderer>());
        RenderSafe(furChild.GetComponent<Renderer>());
        //--------------------
        CombineInstance[] combine = new CombineInstance[shellsAmount];
        if (shellsAmount > 0)
        {
            Mesh bank = skinnedMeshRenderer.sharedMesh;
            int vertexCount = bank.vertexCount;
            Vector2[] bankUv = bank.uv;
            Matrix4x4[] bindposes = bank.bindposes;
            // Starts all zero; it keeps these zeros when vertexMap is missing.
            Color[] newColors = new Color[vertexCount];
            if (!vertexMap)
            {
                Debug.LogWarning("No vertex map found " + name + "\n");
            }
            else
            {
                for (int v = 0; v < vertexCount; v++)
                {
                    Color c = vertexMap.GetPixelBilinear(bankUv[v].x, bankUv[v].y);
                    if (cutVertexCharacter != null)
                    {
                        // Green is 1 where the body is uncovered and 0 under clothing. Before any
                        // clothing build, every vertex gets 1.
                        if (!cutVertexCharacter[v]) {
                            c.g = 1f;
                        }
                        else
                        {
                            c.g = 0f;
                        }
                    }
                    else
                    {
                        c.g = 1f;
                    }
                    newColors[v] = c;
                }
            }
            //--------------------------
            for (int shell = 0; shell < shellsAmount; shell++)
            {
                // One full copy of the body mesh per shell; they differ only in vertex alpha.
                Mesh mesh = Instantiate(bank);
                float sh = 1f / shellsAmount, layers = (shell + 1) * sh;
                for (int v = 0; v < vertexCount; v++)
                {
                    // Assigning to mesh.colors stores the values in the mesh, so the next shell's
                    // edit of the shared array leaves this shell unchanged.
                    newColors[v].a = layers;
                }
                mesh.colors = newColors;

                combine[shell].mesh = mesh;
                combine[shell].transform = Matrix4x4.identity;
            }
            // Frees the fur mesh of the previous build before it is replaced.
            Destroy(furMesh); // the old fur child's mesh
            furMesh = new Mesh();
            furMesh.name = furName;
            furMesh.CombineMeshes(combine);
            for (int shell = 0; shell < shellsAmount; shell++)
            {
                Destroy(combine[shell].mesh);
            }
            // The same modulo fold as for clothing maps each shell's bone indices back onto the
            // character's bind poses.
            furMesh.bindposes = bindposes;
            BoneWeight[] boneWeights = furMesh.boneWeights;

            for (int i = 0; i < boneWeights.Length; i++)
            {
                boneWeights[i].boneIndex0 = boneWeights[i].boneIndex0 % bindposes.Length;
                boneWeights[i].boneIndex1 = boneWeights[i].boneIndex1 % bindposes.Length;
                boneWeights[i].boneIndex2 = boneWeights[i].boneIndex2 % bindposes.Length;
                boneWeights[i].boneIndex3 = boneWeights[i].boneIndex3 % bindposes.Length;
            }
            furMesh.boneWeights = boneWeights;

            furChildSkinnedMesh.sharedMesh = furMesh;
            furChildSkinnedMesh.quality = SkinQuality.Bone4;
            if (skinnedMeshRenderer.bones.Length != bindposes.Length)
            {
                Debug.Log("bones vs bindposes missmatch --> Expose all bones.");
            }
            // Example: a body with 15000 vertices and 5 shells gives 75000 vertices, above the
            // 16-bit index limit.
            if (vertexCount * shellsAmount > 65536)
            {
                Debug.Log("<UInt16>::max() --> To many vertices in [" + furName + "], lower shell amount.");
            }
        }
        if (shellsAmount == 0)
        {
            return; // no shells, no fur mesh to trim
        }

        // A fur triangle is kept only when all three of its vertices have nonzero blue, as sampled
        // from vertexMap. This trim runs over the triangles of every shell.
        Color[] colors = furMesh.colors;
        int[] indi = furMesh.triangles;
        List<int> newIndi = new List<int>(indi.Length);

        int triangleCount = indi.Length / 3;
        for (int i = 0; i < triangleCount; i++)
        {
            int k = i * 3;
            Color c = colors[indi[k]];
            Color d = colors[indi[k + 1]];
            Color e = colors[indi[k + 2]];
            if (c.b != 0f && d.b != 0f && e.b != 0f)
            {
                newIndi.Add(indi[k]);
                newIndi.Add(indi[k + 1]);
                newIndi.Add(indi[k + 2]);
            }
        }
        furMesh.triangles = newIndi.ToArray();
    }

    private void Update()
    {
        // Clothing is checked first. A clothing rebuild calls FurUpdate, which sets isMeshInit, so
        // FurCheck does not rebuild the fur again in the same frame.
        ClothingCheck();
        FurCheck();
    }
}
