/*
 * Collects the world-space triangles of the mesh colliders around a fixed point, then hands them
 * to a newly spawned tank. Each scanning frame the object takes a random rotation and casts rays
 * along its six local axes, stopping at the first ray that adds a triangle not already found. Once
 * more than one second passes without a new triangle, a TriangleTank is spawned at this position
 * with the collected list, and scanning is switched off.
 */
using System.Collections.Generic;
using UnityEngine;

public class TriangleFinder : MonoBehaviour
{
  public TriangleTank TankPrefab;

  private Camera cam;
  public bool Scanning = true;

  float secondsSinceTriangleAdded;

  private int raysFired;
  private float totalDistance;

  private List<Triangle> foundTris = new List<Triangle>();



  // Start is called before the first frame update
  void Start()
  {
    cam = GetComponentInChildren<Camera>();
  }


  // Update is called once per frame
  void Update()
  {
    if (Scanning)
    {
      transform.rotation = Random.rotation;
      secondsSinceTriangleAdded += Time.deltaTime;
      bool isHit = TestCompassRays();
      if (isHit)
      {
        secondsSinceTriangleAdded = 0;
      }

      foreach (var item in foundTris)
      {
        item.DrawDebug(Color.blue);
      }

      if (secondsSinceTriangleAdded > 1)
      {
        secondsSinceTriangleAdded = 0;
        SpawnTank();
        Scanning = false;
      }
    }
  }

  void SpawnTank()
  {
    var thing = Instantiate(TankPrefab);
    // The tank receives this same list instance, not a copy.
    thing.Triangles = foundTris;
    thing.transform.position = transform.position;
  }

  bool TestCompassRays()
  {
    // The || chain short-circuits, so at most one new triangle is added per frame; a ray that hits
    // a known triangle returns false and lets the next axis be tried.
    return TestRay(new Ray(transform.position, transform.forward)) ||
    TestRay(new Ray(transform.position, transform.up)) ||
    TestRay(new Ray(transform.position, transform.right)) ||
    TestRay(new Ray(transform.position, -transform.forward)) ||
    TestRay(new Ray(transform.position, -transform.up)) ||
    TestRay(new Ray(transform.position, -transform.right));
  }

  bool TestRay(Ray ray)
  {
    RaycastHit hit;

    if (!Physics.Raycast(ray, out hit))
    {
      return false;
    }

    Debug.DrawLine(ray.origin, hit.point, Color.red, 3);

    MeshCollider collider = hit.collider as MeshCollider;
    if (collider == null || collider.sharedMesh == null)
    {
      return false;
    }

    raysFired++;
    totalDistance += hit.distance;

    Mesh mesh = collider.sharedMesh;
    Vector3[] vertices = mesh.vertices;
    int[] triangles = mesh.triangles;
    // triangleIndex picks a triple in the mesh index buffer, whose three entries index the vertex
    // array; TransformPoint then maps the corners from the collider's local space to world space.
    Vector3 p0 = vertices[triangles[hit.triangleIndex * 3 + 0]];
    Vector3 p1 = vertices[triangles[hit.triangleIndex * 3 + 1]];
    Vector3 p2 = vertices[triangles[hit.triangleIndex * 3 + 2]];
    var transform = hit.collider.transform;
    p0 = transform.TransformPoint(p0);
    p1 = transform.TransformPoint(p1);
    p2 = transform.TransformPoint(p2);

    var tri = new Triangle(p0, p1, p2, hit.normal);
    // Contains uses Triangle.Equals, so a triangle is new only if no stored one has the same
    // corners in the same order and the same hit normal.
    if (!foundTris.Contains(tri))
    {
      foundTris.Add(tri);
      return true;
    }

    return false;
  }

}
