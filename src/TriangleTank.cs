using System.Collections.Generic;
using UnityEngine;

public class TriangleTank : MonoBehaviour
{
  public List<Triangle> Triangles = new List<Triangle>();


  public ModernBoid BoidPrefab;

  public List<ModernBoid> Boids = new List<ModernBoid>();

  public float checksPerFrame;

  public int debug;

  int triangleNumber;

  public float wallThickness = 0.5f;
  public float steeringRads = 1;

  // Start is called before the first frame update
  void Start()
  {
    for (int i = 0; i < 20; i++)
    {
      AddBoid();
    }
  }

  // Update is called once per frame
  void Update()
  {
    // Zero means one check per triangle; while the list is empty it stays zero and is retried each
    // frame.
    if (checksPerFrame == 0)
    {
      checksPerFrame = Triangles.Count;
    }

    for (int i = 0; i < checksPerFrame; i++)
    {
      triangleNumber++;

      // Wraps the index into range; the Count guard keeps an empty list from looping forever.
      while (Triangles.Count > 0 && triangleNumber >= Triangles.Count)
        triangleNumber -= Triangles.Count;

      if (Triangles.Count > 0)
        CheckTriangle(Triangles[triangleNumber], debug);
    }
  }


  /// <summary>
  /// Steers every boid off one triangle: along the normal when in front within wallThickness, back
  /// to the tank origin when behind.
  /// </summary>
  void CheckTriangle(Triangle triangle, int debugLevel = 0)
  {

    // for each of our ships
    foreach (var ship in Boids)
    {
      // get the projection of our point onto the triangle plane
      var distand = Math3d.SignedDistancePlanePoint(triangle.Normal, triangle.p0, ship.transform.position);
      var projectedPoint = Math3d.ProjectPointOnPlane(triangle.Normal, triangle.p0, ship.transform.position);

      // convert it into barycentric coordinates 2 relative to the edge opposite the first point with normal = normal3d of the triangle
      //https://answers.unity.com/questions/383804/calculate-uv-coordinates-of-3d-point-on-plane-of-m.html
      //https://www.scratchapixel.com/lessons/3d-basic-rendering/ray-tracing-rendering-a-triangle/barycentric-coordinates
      //https://math.stackexchange.com/questions/1011778/barycentric-coordinates-get-value-of-a-specific-point-using-barycentric-coordi
      // new param (in barycentric space)
      Vector2 world = triangle.Barycentric(projectedPoint);

      bool trianglecollision = world.x >= 0 && world.y >= 0 && (world.x + world.y) < 1;

      if (debugLevel > 1)
      {
        Debug.DrawRay(triangle.p0, (triangle.p1 - triangle.p0) * world.y, Color.red, 0.2f);
        Debug.DrawRay(triangle.p0 + ((triangle.p1 - triangle.p0) * world.y), (triangle.p2 - triangle.p0) * world.x, Color.green, 0.2f);
      }

      // if close enough, go ahead and steer the normal
      var thickness = wallThickness;

      if (distand < thickness && trianglecollision)
      {
        if (debugLevel > 1)
        {
          Debug.DrawLine(ship.transform.position, projectedPoint, trianglecollision? Color.green: Color.cyan, 0.2f);
        }

        // if we are above, treat the posotive distance as a steering input
        if (distand > 0)
        {
          // Scaled by frame time, unlike the boids' own per-tick wall steering.
          ship.DesiredHeading = Vector3.RotateTowards(ship.DesiredHeading, triangle.Normal, (steeringRads * Time.deltaTime), 0);

          if (debugLevel > 0)
          {
            triangle.DrawDebug(new Color(1,0,0,0.33f), 0.2f);
          }
        }
        // if we are in the wall, point back towards the tank centre instead
        else
        {
          // Replaces the heading outright rather than easing it.
          ship.DesiredHeading = ((transform.position - ship.transform.position).normalized);

          if (debugLevel > 0)
          {
            triangle.DrawDebug(new Color(1, 1, 0, 1), 0.2f);
          }
        }
      }
      else
      {
        if (debugLevel > 1)
        {
          Debug.DrawLine(ship.transform.position, projectedPoint, trianglecollision ? Color.blue : Color.yellow, 0.2f);
        }
      }
    }
  }


  void AddBoid()
  {
    // Parented to the tank, then moved to its origin.
    var boid = Instantiate(BoidPrefab, transform);
    Boids.Add(boid);


    boid.transform.position = transform.position;
    // Without this the boid skips its own wall checks.
    boid.SetTank(this);
  }

}
