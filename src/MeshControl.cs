/*
 * Builds the visible mesh and matching 2D collider for one of two complementary planes, which
 * split the screen along a line or ray driven by the object tagged Hand. It also lays out the
 * quads that show level previews. updateMeshAspect derives screenWidth from the main camera's
 * aspect, then calls updateMeshes with the LevelData level type, then updatePreviewMeshes.
 * updateMeshes dispatches to one of four builders; each fills the MeshFilter mesh, picks triangles
 * by whichPlane and the hand's position, then copies the triangle vertices into the
 * PolygonCollider2D, stretched outward. showMesh toggles the preview object from input, and
 * setPreviewMat lets cameraController assign render-texture materials to the three preview quads.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class MeshControl : MonoBehaviour
{
    /// <summary>
    /// Half-width of the plane in world units. The default is 5 times 16/9; updateMeshAspect
    /// replaces it with screenHeight times the camera aspect, so it only matches the screen after
    /// that call.
    /// </summary>
    public float screenWidth = 8.888889f;
    /// <summary>
    /// Half-height of the plane: every builder spans -screenHeight to screenHeight vertically, so
    /// the full plane is 10 units tall.
    /// </summary>
    public readonly float screenHeight = 5;

    /// <summary>
    /// Multiplier for collider x coordinates at or near the side edges, pushing those points far
    /// past the screen; for example -8.889 becomes about -266.7.
    /// </summary>
    public float collisionExtentX = 30;
    /// <summary>
    /// Multiplier for collider y coordinates, doubling them so the collider reaches past the top
    /// and bottom edges.
    /// </summary>
    private float collisionExtentY = 2;

    /// <summary>
    /// Selects which side of the split this instance draws: 1 takes one side and any other value
    /// takes the complementary side. Only non-1 instances manage the preview quads.
    /// </summary>
    public int whichPlane;

    private PolygonCollider2D col;
    private Vector2[] pointsInit;

    // For updating the mesh
    private Transform hand;

    // For preview plane
    public GameObject previewObject;

    // Preview mesh of levels
    public MeshRenderer levelPreview1;
    public MeshRenderer levelPreview2;
    public MeshRenderer levelPreview3;
    /// <summary>
    /// Indexed by the mat argument of setPreviewMat; cameraController passes 0, 1 or 2.
    /// </summary>
    [SerializeField] private Material[] rtMats;
    /// <summary>
    /// Read in showMesh: its enablePeek blocks the preview toggle, and its show and hide run
    /// opposite to the preview object.
    /// </summary>
    [SerializeField] PlayerMovement player;

    // Start is called before the first frame update
    void Start()
    {
        // Cached here; updateMeshes looks it up again while it is null, because another component
        // can call it before Start has run.
        hand = GameObject.FindGameObjectWithTag("Hand").transform;
        col = GetComponent<PolygonCollider2D>();
        // Saved before updateMeshAspect overwrites col.points with the generated collider.
        pointsInit = col.points;
        
        // Builds the meshes on the first frame so the plane matches the current aspect and hand
        // position.
        updateMeshAspect();
    }

    /// <summary>
    /// Input callback. Any phase other than canceled shows the preview and hides the player, and
    /// releasing the control (canceled) restores both. Ignored while player.enablePeek is set.
    /// </summary>
    public void showMesh(InputAction.CallbackContext context)
    {
        if (player.enablePeek) return;

        if (context.canceled)
        {
            previewObject.SetActive(false);
            player.show();
        }
        else
        {
            previewObject.SetActive(true);
            player.hide();
        }
    }

    /// <summary>
    /// Lays out the preview quads in mesh-local coordinates, with the same triangles and full 0..1
    /// UVs for each. Two previews sit side by side, from -screenWidth to 0 and from 0 to
    /// screenWidth, each screenHeight tall. When level is exactly 3, the first two shrink to
    /// thirds. The third quad is filled whenever level is above 2 and otherwise stays cleared.
    /// </summary>
    private void updatePreviewMeshes()
    {
        // Only the non-1 plane owns the preview quads.
        if (whichPlane == 1) return;
        
        Mesh p1Mesh = levelPreview1.GetComponent<MeshFilter>().mesh;
        Mesh p2Mesh = levelPreview2.GetComponent<MeshFilter>().mesh;
        Mesh p3Mesh = levelPreview3.GetComponent<MeshFilter>().mesh;
        
        // Cleared first so that the new vertex arrays are never checked against old triangle
        // indices; p3 stays empty unless it is filled below.
        p1Mesh.Clear();
        p2Mesh.Clear();
        p3Mesh.Clear();

        // With lastScreen 4, level is 3, which selects the three-part layout and also fills p3.
        int level = GameObject.FindGameObjectWithTag("LevelData").GetComponent<levelData>().lastScreen - 1;

        
        // 2 level puzzle
        var p1Vertices = new[]
        {
            new Vector3(-screenWidth, -screenHeight / 2, 0),
            new Vector3(0, -screenHeight / 2, 0),
            new Vector3(0, screenHeight / 2, 0),
            new Vector3(-screenWidth, screenHeight / 2, 0)
        };

        var p2Vertices = new[]
        {
            new Vector3(0, -screenHeight / 2, 0),
            new Vector3(screenWidth, -screenHeight / 2, 0),
            new Vector3(screenWidth, screenHeight / 2, 0),
            new Vector3(0, screenHeight / 2, 0)
        };

        // 3 level puzzle
        if (level == 3)
        {
            // Thirds layout: with screenWidth 8.889 the quads span -8.889 to -2.963, -2.963 to
            // 2.963, and (p3) 2.963 to 8.889. Each is 2 * screenHeight / 3, about 3.33, tall.
            p1Vertices = new[]
            {
                new Vector3(-screenWidth, -screenHeight / 3, 0),
                new Vector3(-screenWidth / 3, -screenHeight / 3, 0),
                new Vector3(-screenWidth / 3, screenHeight / 3, 0),
                new Vector3(-screenWidth, screenHeight / 3, 0)
            };

            p2Vertices = new[]
            {
                new Vector3(-screenWidth / 3, -screenHeight / 3, 0),
                new Vector3(screenWidth / 3, -screenHeight / 3, 0),
                new Vector3(screenWidth / 3, screenHeight / 3, 0),
                new Vector3(-screenWidth / 3, screenHeight / 3, 0)
            };
        }

        // Corners are in the same order as the vertices (bottom-left, bottom-right, top-right,
        // top-left), so each quad shows its whole texture.
        var uV = new[]
        {
            new Vector2(0, 0),
            new Vector2(1,0), 
            new Vector2(1, 1),
            new Vector2(0, 1)
        };

        // Two triangles per quad share the 0-2 diagonal, wound 2,1,0 and 0,3,2 over that vertex
        // order.
        var triangles = new[]
        {
            2, 1, 0,
            0, 3, 2
        };

        p1Mesh.vertices = p1Vertices;
        p1Mesh.uv = uV;
        p1Mesh.triangles = triangles;
        p1Mesh.RecalculateNormals();

        p2Mesh.vertices = p2Vertices;
        p2Mesh.uv = uV;
        p2Mesh.triangles = triangles;
        p2Mesh.RecalculateNormals();
        
        
        // The test is greater than 2, not equal to 3, so a larger value builds p3 while p1 and p2
        // keep the two-level layout.
        if (level > 2 )
        {
            var p3Vertices = new[]
            {
                new Vector3(screenWidth / 3, -screenHeight / 3, 0),
                new Vector3(screenWidth, -screenHeight / 3, 0),
                new Vector3(screenWidth, screenHeight / 3, 0),
                new Vector3(screenWidth / 3, screenHeight / 3, 0)
            };

            p3Mesh.vertices = p3Vertices;
            p3Mesh.uv = uV;
            p3Mesh.triangles = triangles;
            p3Mesh.RecalculateNormals();
        }
    }

    /// <summary>
    /// Assigns rtMats[mat] to preview 0, 1 or 2, and any other previewTexture is ignored. mat must
    /// be a valid rtMats index.
    /// </summary>
    public void setPreviewMat(int previewTexture, int mat)
    {
        if (whichPlane == 1) return;

        switch (previewTexture)
        {
            case 0:
                levelPreview1.material = rtMats[mat];
                break;
            case 1:
                levelPreview2.material = rtMats[mat];
                break;
            case 2:
                levelPreview3.material = rtMats[mat];
                break;
            
        }
    }

    /// <summary>
    /// ResetAspect returns the camera to the screen's ratio before screenWidth is derived; at 16:9
    /// that gives 5 * 1.778 = 8.889. This must run before the builders, since they all read
    /// screenWidth.
    /// </summary>
    public void updateMeshAspect()
    {
        Camera cam = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>();
        cam.ResetAspect();
        screenWidth = screenHeight * cam.aspect;
        
        updateMeshes(GameObject.FindGameObjectWithTag("LevelData").GetComponent<levelData>().levelType);
        updatePreviewMeshes();
    }

    /// <summary>
    /// Dispatches by levelType: 0 horizontal split, 1 radial split, 2 vertical split, 3 mirrored
    /// double split. Any other value leaves the mesh and collider untouched.
    /// </summary>
    public void updateMeshes(int levelType)
    {
        if (hand == null)
            hand = GameObject.FindGameObjectWithTag("Hand").transform;

        switch (levelType)
        {
            case 0:
                horizontalLinearUpdate();
                break;
            case 1:
                radialUpdate();
                break;
            case 2:
                verticalLinearUpdate();
                break;
            case 3:
                doubleLinearUpdate();
                break;
        }
    }
    
    
    /// <summary>
    /// Splits the plane with a vertical line at the hand's x. Vertices 0-3 are the corners and 4-5
    /// the top and bottom of the line, with u set to where handX falls across the width; handX 0
    /// gives 0.5. Plane 1 keeps the part right of the line, the other plane the part left of it.
    /// </summary>
    private void horizontalLinearUpdate()
    {
        
        float handX = hand.position.x;
          
        // define the mesh for the Tangram
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        mesh.Clear();

        var vertices = new[]
        {
            new Vector3(-screenWidth, -screenHeight, 0),
            new Vector3(screenWidth, -screenHeight, 0),
            new Vector3(screenWidth, screenHeight, 0),
            new Vector3(-screenWidth, screenHeight, 0),
            new Vector3(handX, screenHeight, 0),
            new Vector3(handX, -screenHeight, 0)
        };

        var uv = new[]
        {
            new Vector2(0, 0),
            new Vector2(1, 0), 
            new Vector2(1, 1),
            new Vector2(0, 1),
            new Vector2((handX + screenWidth) / (screenWidth * 2), 1),
            new Vector2((handX + screenWidth) / (screenWidth * 2), 0)
        };
          
        var triangles = new int[0];
        // When handX is at or past the right edge, plane 1 takes the full rectangle and the other
        // plane gets no triangles, leaving an empty mesh and an empty collider.
        if (whichPlane == 1)
        {
            if (handX >= screenWidth)
            {
                triangles = new[]
                {
                    2, 1, 0,
                    0, 3, 2
                };
            }
            else
            {
                triangles = new[]
                {
                    5, 4, 2,
                    2, 1, 5
                }; 
            }
        }
        else
        {
            if (handX < screenWidth)
            {
                triangles = new[]
                {
                    0, 3, 4,
                    4, 5, 0
                }; 
            }
        }

        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();
         
        // Collision mesh
        var vert = new Vector2[triangles.Length];
        // The collider path lists the vertex for every triangle index in order, so six indices
        // give six points, repeats included.
        for (int i = 0; i < triangles.Length; i++)
        {
            vert[i] = new Vector2(vertices[triangles[i]].x, vertices[triangles[i]].y);
        }

        // Points strictly inside the width keep their x unless they are within 0.2 of an edge;
        // edge and outside points have x multiplied by collisionExtentX. Every y is multiplied by
        // collisionExtentY. For example, the corner (-8.889, -5) fails the strict test and becomes
        // (-266.7, -10), while a line point (3, 5) becomes (3, 10).
        for (var i = 0; i < vert.Length; i++)
        {
            if (vert[i].x > -screenWidth && vert[i].x < screenWidth)
            {
                if (vert[i].x < -screenWidth + 0.2f || vert[i].x > screenWidth - 0.2f)
                    vert[i] = new Vector2(vert[i].x * collisionExtentX, vert[i].y * collisionExtentY);

                else
                    vert[i] = new Vector2(vert[i].x, vert[i].y * collisionExtentY);
            }
            else
                vert[i] = new Vector2(vert[i].x * collisionExtentX, vert[i].y * collisionExtentY);
        }
        
        // col is assigned in Start; if this runs earlier, only the mesh is updated.
        if(col != null)
            col.points = vert;
    }

    /// <summary>
    /// Same scheme as the horizontal split, turned on its side: a horizontal line at the hand's y,
    /// with v = (handY + screenHeight) / (2 * screenHeight), so handY 0 gives 0.5. Plane 1 keeps
    /// the part above the line and the other plane the part below. At or above the top edge, plane
    /// 1 takes the whole rectangle and the other plane gets nothing.
    /// </summary>
    private void verticalLinearUpdate()
    {
        float handY = hand.position.y;
          
        // define the mesh for the Tangram
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        mesh.Clear();

        var vertices = new[]
        {
            new Vector3(-screenWidth, -screenHeight, 0),
            new Vector3(screenWidth, -screenHeight, 0),
            new Vector3(screenWidth, screenHeight, 0),
            new Vector3(-screenWidth, screenHeight, 0),
            new Vector3(-screenWidth, handY, 0),
            new Vector3(screenWidth, handY, 0)
        };

        var uv = new[]
        {
            new Vector2(0, 0),
            new Vector2(1, 0), 
            new Vector2(1, 1),
            new Vector2(0, 1),
            new Vector2(0, (handY + screenHeight) / (screenHeight * 2)),
            new Vector2(1, (handY + screenHeight) / (screenHeight * 2))
        };
          
        var triangles = new int[0];
        if (whichPlane == 1)
        {
            if (handY >= screenHeight)
            {
                triangles = new[]
                {
                    2, 1, 0,
                    0, 3, 2
                };
            }
            else
            {
                triangles = new[]
                {
                    5, 4, 3,
                    3, 2, 5
                }; 
            }
        }
        else
        {
            if (handY < screenHeight)
            {
                triangles = new[]
                {
                    0, 4, 5,
                    5, 1, 0
                }; 
            }
        }

        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();
         
        // Collision mesh
        var vert = new Vector2[triangles.Length];
        for (int i = 0; i < triangles.Length; i++)
        {
            vert[i] = new Vector2(vertices[triangles[i]].x, vertices[triangles[i]].y);
        }

        // Every x is multiplied by collisionExtentX here. A line at handY 2 keeps its y of 2,
        // while the top and bottom at ±5 become ±10.
        for (int i = 0; i < vert.Length; i++)
        {
            // The inner limits are fixed at ±4.9, not tied to screenHeight.
            if (vert[i].y > -screenHeight && vert[i].y < screenHeight)
            {
                if (vert[i].y < -4.9 || vert[i].y > 4.9)
                    vert[i] = new Vector2(vert[i].x * collisionExtentX, vert[i].y * collisionExtentY);
                else
                    vert[i] = new Vector2(vert[i].x * collisionExtentX, vert[i].y);
            }
            else
                vert[i] = new Vector2(vert[i].x * collisionExtentX, vert[i].y * collisionExtentY);
        }
        
        if(col != null)
            col.points = vert;
    }

    /// <summary>
    /// Splits the plane with a ray from the hand at the hand's z rotation. It finds the split point
    /// (vertex 6) where the ray meets the plane border, then fans triangles around the hand (vertex
    /// 0) through the corners and vertex 5, the middle of the left edge. Each plane's fan runs
    /// around the border from one of those two points to the other, so together the planes cover
    /// the two wedges between the segments hand-to-6 and hand-to-5.
    /// </summary>
    private void radialUpdate()
    {
         
        float angle = hand.eulerAngles.z;
        Vector3 handPos = hand.position;

        // Triangle point from origin
        float[] localVerticesSplit =
        {
            Mathf.Cos(angle * Mathf.Deg2Rad) * 20,
            Mathf.Sin(angle * Mathf.Deg2Rad) * 20
        };

        sbyte[] slope = { 0, 0 }; // slope of the line

        // Limit Triangle leg within bounds
        if (Mathf.Abs(localVerticesSplit[0]) > screenWidth)
        {
            // Both components are scaled by the same factor so the direction is kept. At angle 0
            // the leg is (20, 0), and the factor 8.889 / 20 = 0.444 brings it to (8.889, 0).
            float scale = screenWidth / Mathf.Abs(localVerticesSplit[0]);
            localVerticesSplit[0] *= scale;
            localVerticesSplit[1] *= scale;
            slope[0] = -1;
        }

        // The y clamp works the same way, so the leg ends up inside the plane's half-size box.
        if (Mathf.Abs(localVerticesSplit[1]) > screenHeight)
        {
            float scale = screenHeight / Mathf.Abs(localVerticesSplit[1]);
            localVerticesSplit[0] *= scale;
            localVerticesSplit[1] *= scale;
        }

        // Limit intersecting triangle
        localVerticesSplit[0] += handPos.x;
        // After the shift by the hand's x, a point that no longer reaches a side edge is scaled
        // out until |x| equals screenWidth. The y clamp that follows pulls it back if that
        // overshoots the top or bottom. With the hand at x 0 and angle 0, the point stays at
        // (8.889, 0).
        if (Mathf.Abs(localVerticesSplit[0]) < screenWidth)
        {
            float scale = screenWidth / Mathf.Abs(localVerticesSplit[0]);
            localVerticesSplit[0] *= scale;
            localVerticesSplit[1] *= scale;
            slope[0] = 1;
        }

        if (Mathf.Abs(localVerticesSplit[1]) > screenHeight)
        {
            float scale = screenHeight / Mathf.Abs(localVerticesSplit[1]);
            localVerticesSplit[0] *= scale;
            localVerticesSplit[1] *= scale;
            slope[1] = 1;
        }

        Mesh mesh = GetComponent<MeshFilter>().mesh;
        mesh.Clear();

        // Render vertices: 0 is the hand's position, 1-4 are the corners (top-right, top-left,
        // bottom-right, bottom-left), 5 is the left-edge midpoint and 6 is the split point.
        var tempVertices = new[]
        {
            handPos,
            new Vector3(screenWidth, screenHeight, 0),
            new Vector3(-screenWidth, screenHeight, 0),
            new Vector3(screenWidth, -screenHeight),
            new Vector3(-screenWidth, -screenHeight),
            new Vector3(-screenWidth, 0),
            new Vector3(localVerticesSplit[0], localVerticesSplit[1], 0)
        };
            
        // Maps the split point into 0..1 texture space; x 8.889 gives u 1, and y 0 gives v 0.5.
        float uvX = localVerticesSplit[0] / 2 / screenWidth + .5f;
        var tempUv = new[]
        {
            new Vector2((handPos.x + screenWidth) / (2 * screenWidth), .5f),
            new Vector2(1, 1),
            new Vector2(0, 1),
            new Vector2(1, 0),
            new Vector2(0, 0),
            new Vector2(0, .5f),
            new Vector2(uvX, localVerticesSplit[1] / (screenHeight * 2) + .5f)
        };

        // normal triangles
        var tempVert = new[]
        {
            Vector3.zero,
            new Vector3(screenWidth, screenHeight, 0),
            new Vector3(-screenWidth, screenHeight, 0),
            new Vector3(screenWidth, -screenHeight),
            new Vector3(-screenWidth, -screenHeight),
            new Vector3(-screenWidth, 0),
            new Vector3(localVerticesSplit[0] - handPos.x, localVerticesSplit[1], 0)
        };

        // The border tests allow 0.1 of slack so a clamped point that lands just short of an edge
        // still counts. meetsTopOrBottom uses |y|, so it covers both edges.
        var meetsLeft = localVerticesSplit[0] <= -screenWidth + .1f;
        var meetsRight = localVerticesSplit[0] >= screenWidth - .1f;
        var meetsTopOrBottom = Mathf.Abs(localVerticesSplit[1]) >= screenHeight - .1f;
        var triangles = new int[0];

        // crossing mesh
        if (whichPlane == 1)
        {
            // The fan is picked by the split point's edge and the angle. The first two branches
            // handle angles up to 180 (left edge, then top or bottom), and the later ones handle
            // right, top or bottom, then left. The order matters, because a point near a corner
            // can pass two tests.
            if (meetsLeft && angle <= 180)
            {
                triangles = new[]
                {
                    0, 6, 2,
                    0, 2, 1,
                    0, 1, 3,
                    0, 3, 4,
                    0, 4, 5
                };
            }
            else if (angle <= 180 && angle >= 0 & meetsTopOrBottom)
            {
                triangles = new[]
                {
                    0, 6, 1,
                    0, 1, 3, 
                    0, 3, 4, 
                    0, 4, 5
                };
            }
            else if (meetsRight)
            {
                triangles = new[]
                {
                    0, 6, 3,
                    0, 3, 4, 
                    0, 4, 5
                };
            }
            else if (meetsTopOrBottom)
            {
                triangles = new[]
                {
                    0, 6, 4,
                    0, 4, 5
                };
            }
            else if (meetsLeft)
            {
                triangles = new[]
                {
                    0, 6, 5
                };
            }
        }
        else
        {
            // At exactly 180 degrees the other plane gets one triangle made of vertex 0 three
            // times, which has zero area.
            if (angle == 180)
                triangles = new[]
                {
                    0, 0, 0
                };
            else if (meetsLeft && angle <= 180)
            {
                triangles = new[]
                {
                    0, 5, 6
                };
            }
            else if (angle <= 180 && angle >= 0 & meetsTopOrBottom)
            {
                triangles = new[]
                {
                    0, 5, 2, 
                    0, 2, 6
                };
            }
            else if (meetsRight)
            {
                triangles = new[]
                {
                    0, 5, 2, 
                    0, 2, 1, 
                    0, 1, 6
                };
            }
            else if (meetsTopOrBottom)
            {
                triangles = new[]
                {
                    0, 5, 2, 
                    0, 2, 1, 
                    0, 1, 3, 
                    0, 3, 6
                };
            }
            else if (meetsLeft)
            {
                triangles = new[]
                {
                    0, 5, 2, 
                    0, 2, 1, 
                    0, 1, 3, 
                    0, 3, 4, 
                    0, 4, 6
                };
            }
        }

        mesh.vertices = tempVertices;
        mesh.uv = tempUv;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();

        // Collision mesh
        var vert = new Vector2[triangles.Length];
        // The collider uses tempVert, where the hand is the origin and the split point is shifted
        // by the hand's x only. Every point is then doubled, so the corner (8.889, 5) becomes
        // (17.78, 10).
        for (int i = 0; i < triangles.Length; i++)
        {
            vert[i] = new Vector2(tempVert[triangles[i]].x, tempVert[triangles[i]].y);
        }
        
        for (var i = 0; i < vert.Length; i++)
        {
            vert[i] *= 2;
        }
        
        if(col != null)
            col.points = vert;
    }

    /// <summary>
    /// Two vertical lines: one at the hand's x and its mirror about LevelData's lineOfSymmetry, at
    /// 2 * lineOfSymmetry - handX, so symmetry 1 and handX 3 put the mirror at -1. Plane 1 keeps
    /// the strip between the mirror line (vertices 6-7) and the hand line (4-5). The other plane
    /// keeps the strip from the mirror line to the right edge plus the part left of the hand line.
    /// </summary>
    private void doubleLinearUpdate()
    {

        float handX = hand.position.x;
        float handXOtherMirror = -hand.position.x + GameObject.FindGameObjectWithTag("LevelData").GetComponent<levelData>().lineOfSymmetry * 2;
          
        // define the mesh for the Tangram
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        mesh.Clear();
        
        var vertices = new[]
        {
            new Vector3(-screenWidth, -screenHeight, 0),
            new Vector3(screenWidth, -screenHeight, 0),
            new Vector3(screenWidth, screenHeight, 0),
            new Vector3(-screenWidth, screenHeight, 0),
            new Vector3(handX, screenHeight, 0),
            new Vector3(handX, -screenHeight, 0),
            new Vector3(handXOtherMirror, screenHeight, 0),
            new Vector3(handXOtherMirror, -screenHeight, 0),
            new Vector3(-9, screenHeight + 5, -20)
        };

        var uv = new[]
        {
            new Vector2(0, 0),
            new Vector2(1, 0), 
            new Vector2(1, 1),
            new Vector2(0, 1),
            new Vector2((handX + screenWidth) / (screenWidth * 2), 1),
            new Vector2((handX + screenWidth) / (screenWidth * 2), 0),
            new Vector2((handXOtherMirror + screenWidth) / (screenWidth * 2), 1),
            new Vector2((handXOtherMirror + screenWidth) / (screenWidth * 2), 0),
            new Vector2(0,0)
        };
          
        var triangles = new int[0];
        if (whichPlane == 1)
        {
            // At or past the right edge, plane 1 shows the full rectangle and the other plane is
            // empty, as in the horizontal split.
            if (handX >= screenWidth)
            {
                triangles = new[]
                {
                    2, 1, 0,
                    0, 3, 2
                };
            }
            else 
            {
                triangles = new[]
                {
                    6, 7, 5,
                    5, 4, 6
                }; 
            }
        }
        else
        { 
            if (handX < screenWidth)
            {
                triangles = new[]
                {
                    2, 1, 7,
                    7, 6, 2, 
                    0, 3, 4,
                    4, 5, 0
                }; 
            }
        }
        
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.RecalculateNormals();
          
        // The collider is built as in the horizontal split: each triangle index becomes a point,
        // near-edge and outside x values are stretched by collisionExtentX, and every y by
        // collisionExtentY.
        var vert = new Vector2[triangles.Length];
         
        for (int i = 0; i < triangles.Length; i++)
        {
            vert[i] = new Vector2( vertices[triangles[i]].x, vertices[triangles[i]].y);
        }   
        
        for (var i = 0; i < vert.Length; i++)
        {
            if (vert[i].x > -screenWidth && vert[i].x < screenWidth)
            {
                if (vert[i].x < -screenWidth + 0.2f || vert[i].x > screenWidth - 0.2f)
                    vert[i] = new Vector2(vert[i].x * collisionExtentX, vert[i].y * collisionExtentY);
                else
                    vert[i] = new Vector2(vert[i].x, vert[i].y * collisionExtentY);
            }
            else
                vert[i] = new Vector2(vert[i].x * collisionExtentX, vert[i].y * collisionExtentY);
        }
        
        if(col != null)
            col.points = vert;
    }
}
