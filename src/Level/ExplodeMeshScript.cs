/*
 * Shatters this object's mesh into one physics piece per triangle as soon as it starts. Explode
 * first disables the object's own BoxCollider2D. It copies each triangle of every submesh into a
 * new GameObject with that submesh's material, flings it with a random impulse and attaches
 * DestroyOnFade. It then destroys the original. All the work happens before the coroutine's single
 * yield, so it completes in the first step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Scripts.Level
{
    public class ExplodeMeshScript : MonoBehaviour
    {
        public ExplodeMeshScript()
        {
            // Default impulse range: each piece gets x and y drawn from -ExplosionForce to
            // ExplosionForce.
            ExplosionForce = 100;
        }

        public float ExplosionForce { get; set; }

        private IEnumerator Explode()
        {
            GetComponent<BoxCollider2D>().enabled = false;
            var mesh = GetComponent<MeshFilter>().mesh;
            var materials = GetComponent<MeshRenderer>().materials;
            // The mesh needs normals and UVs with one entry per vertex, because each index is
            // looked up in all three arrays.
            var verts = mesh.vertices;
            var norms = mesh.normals;
            var uvs = mesh.uv;
            for (var i = 0; i < mesh.subMeshCount; i++)
            {
                var indices = mesh.GetTriangles(i);

                // Indices come in groups of three per triangle.
                for (int j = 0; j < indices.Length; j += 3)
                {
                    var meshVertices = new Vector3[3];
                    var meshNormals = new Vector3[3];
                    var meshUVs = new Vector2[3];
                    for (int k = 0; k < 3; k++)
                    {
                        var currentVertIndex = indices[j + k];
                        meshVertices[k] = verts[currentVertIndex];
                        meshNormals[k] = norms[currentVertIndex];
                        meshUVs[k] = uvs[currentVertIndex];
                    }

                    var subMesh = new Mesh();
                    subMesh.vertices = meshVertices;
                    subMesh.normals = meshNormals;
                    subMesh.uv = meshUVs;
                    // Listing the triangle in both windings makes it render from either side.
                    subMesh.triangles = new[] { 0, 1, 2, 2, 1, 0 };

                    var gameObj = new GameObject("Triangle " + j / 3);
                    // All pieces go on the wing layer.
                    gameObj.layer = Constants.Layers.Wing;
                    gameObj.transform.position = transform.position;
                    // Only position and rotation are copied, and pieces keep the mesh's raw vertex
                    // positions, so they line up with the original at unit scale.
                    gameObj.transform.rotation = transform.rotation;
                    gameObj.AddComponent<MeshRenderer>().material = materials[i];
                    gameObj.AddComponent<MeshFilter>().mesh = subMesh;
                    // Triangles whose first normal has no z component, faces parallel to the z
                    // axis, get no collider.
                    if (meshNormals[0].z != 0)
                    {
                        gameObj.AddComponent<BoxCollider2D>();
                    }
                    var explosion = new Vector2(Random.Range(-ExplosionForce, ExplosionForce), Random.Range(-ExplosionForce, ExplosionForce));
                    gameObj.AddComponent<Rigidbody2D>().AddForce(explosion, ForceMode2D.Impulse);
                    gameObj.AddComponent<DestroyOnFade>();
                }
            }
            Destroy(gameObject);

            yield return null;
        }

        private void Start()
        {
            StartCoroutine(Explode());
        }
    }
}
