/*
 * Moves an agent around inside a tank of wall triangles, and defines the Triangle type those walls
 * are stored as. Each frame the agent turns Heading a limited angle toward DesiredHeading and
 * travels along it. Two staggered timers nudge DesiredHeading: a fast one pushes it away from
 * nearby wall triangles and toward a random wander point, and a slow one now and then picks a new
 * wander point. Wall avoidance only runs after SetTank has supplied a tank.
 */
using System.Collections.Generic;
using UnityEngine;

public class ModernBoid : MonoBehaviour
{
  public Vector3 Heading;
  public Vector3 DesiredHeading;
  public float Speed = 1;

  public float RotationSpeedRads = 7;
  public float SteeringPowerRads = 5;

  private List<Triangle> activeTriangles = new List<Triangle>();

  private Vector3 RandomWalkPoint;

  public float RandomWalkAcceptanceRadius = 0.5f;
  public float RandomWalkIndecisionChance = 0.01f;
  public float RandomWalkPowerRads;

  public float collisionTickRate = 0.1f;
  public float collisionTickTimer;

  public float MainTickRate = 2;
  public float MainTickTimer;

  TriangleTank tank;

  public void SetTank(TriangleTank tank)
  {
    this.tank = tank;
  }
  // Start is called before the first frame update
  void Start()
  {
    Heading = Random.onUnitSphere;
    DesiredHeading = Random.onUnitSphere;

    // Random starting offsets spread the ticks of many agents over different frames instead of
    // letting them all fire together.
    collisionTickTimer = Random.Range(0, collisionTickRate);
    MainTickTimer = Random.Range(0, MainTickRate);

    RandomizeWalkPoint();

  }

  // Update is called once per frame
  void Update()
  {
    // run on a timer
    collisionTickTimer -= Time.deltaTime;
    if (collisionTickTimer < 0)
    {
      // Adding the rate rather than resetting keeps the overshoot, so ticks average one per
      // collisionTickRate: with rate 0.1 and timer -0.02 the next tick comes 0.08 s later.
      collisionTickTimer += collisionTickRate;

      CheckAllTriangles();

      if (Vector3.Distance(transform.position, RandomWalkPoint) < RandomWalkAcceptanceRadius)
      {
        RandomizeWalkPoint();
      }
      // The wander pull runs after wall avoidance on the same vector, turning it by at most
      // RandomWalkPowerRads per tick, so both influences add up.
      DesiredHeading = Vector3.RotateTowards(DesiredHeading, (RandomWalkPoint - transform.position).normalized, (RandomWalkPowerRads), 0);

      DebugDraw.DrawCross(RandomWalkPoint, Color.magenta, 0.1f, collisionTickRate);
    }

    MainTickTimer -= Time.deltaTime;
    if (MainTickTimer < 0)
    {
      MainTickTimer += MainTickRate;
      if (MakeCheck(RandomWalkIndecisionChance))
      {
        RandomizeWalkPoint();
      }

    }


    // smooth transition for all steering changes and do the movement!
    Heading = Vector3.RotateTowards(Heading, DesiredHeading, (RotationSpeedRads * Time.deltaTime), 0);
    transform.LookAt(transform.position + Heading);
    // Speed is in units per second; with Speed 1 at 60 frames per second the agent moves about
    // 0.017 units a frame.
    transform.position += Heading * Speed * Time.deltaTime;
    Debug.DrawRay(transform.position, Heading * Speed, Color.red);
    Debug.DrawRay(transform.position, DesiredHeading * Speed * 0.6f, Color.cyan);
  }

  /// <summary>
  /// Returns true with probability chance, since the draw is uniform in 0 to 1; with 0.01 and a 2 s
  /// main tick, a new wander point is picked on average once every 200 s.
  /// </summary>
  bool MakeCheck(float chance)
  {
    float test = Random.Range(0f, 1f);
    var result = test < chance;

    return result;
  }

  void CheckAllTriangles()
  {
    if (tank != null)
    {
      Vector3 bumpedDir = Vector3.zero;
      foreach (var triangle in tank.Triangles)
      {
        var distand = Math3d.SignedDistancePlanePoint(triangle.Normal, triangle.p0, transform.position);
        var projectedPoint = Math3d.ProjectPointOnPlane(triangle.Normal, triangle.p0, transform.position);

        Vector2 world = triangle.Barycentric(projectedPoint);
        // A point exactly on the edge p1 to p2 has weights summing to 1 and counts as outside.
        bool trianglecollision = world.x >= 0 && world.y >= 0 && (world.x + world.y) < 1;

        var thickness = tank.wallThickness;

        // Every triangle whose plane is less than wallThickness from the agent, negative distances
        // included, and whose area contains the projected point adds its normal; the normalized
        // sum is the combined push direction.
        if (distand < thickness && trianglecollision)
        {
          bumpedDir += triangle.Normal;
        }
      }
      bumpedDir.Normalize();

      // SteeringPowerRads is applied once per collision tick and is not scaled by frame time.
      DesiredHeading = Vector3.RotateTowards(DesiredHeading, bumpedDir, SteeringPowerRads, 0);
    }
  }

  void RandomizeWalkPoint()
  {
    RandomWalkPoint = GetRandomNavicablePoint();
  }

  Vector3 GetRandomNavicablePoint()
  {
    var ray = new Ray(transform.position, Random.onUnitSphere);
    RaycastHit hit;

    Vector3 walkpoint;

    if (Physics.Raycast(ray, out hit))
    {
      // The point lies on the random ray, between the agent and one unit short of the surface the
      // ray hit; with no hit it lies within 3 units along the ray.
      walkpoint = ray.origin + ray.direction * Random.Range(0, hit.distance - 1);
      Debug.DrawLine(ray.origin, hit.point, Color.cyan, 60);
    }
    else
    {
      walkpoint = ray.origin + ray.direction * Random.Range(0f, 3f);
    }

    return walkpoint;
  }

}

/// <summary>
/// Holds a world-space triangle with a supplied normal, plus cached values that make barycentric
/// queries cheap.
/// </summary>
public class Triangle
{
  public Vector3[] Points = new Vector3[3];
  public Vector3 Normal;

  Vector3 v0;
  Vector3 v1;

  float d00;
  float d01;
  float d11;

  public Vector3 p0 { get { return Points[0]; } }

  public Vector3 p1 { get { return Points[1]; } }

  public Vector3 p2 { get { return Points[2]; } }

  public override bool Equals(object obj)
  {
    return obj is Triangle && this == (Triangle)obj;
  }

  /// <summary>
  /// All three corners are compared in order, and the normal exactly, so the same triangle listed
  /// from a different starting corner is not equal.
  /// </summary>
  public static bool operator ==(Triangle x, Triangle y)
  {
    return x.Points[0] == y.Points[0] && x.Points[1] == y.Points[1] && x.Points[2] == y.Points[2] && x.Normal == y.Normal;
  }
  public override int GetHashCode()
  {
    // Equal triangles have equal components, so this XOR always agrees with ==.
    return Points[0].GetHashCode() ^ Points[1].GetHashCode() ^ Points[2].GetHashCode() ^ Normal.GetHashCode();
  }
  public static bool operator !=(Triangle x, Triangle y)
  {
    return !(x == y);
  }

  public Triangle(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 normal)
  {
    Points[0] = p0;
    Points[1] = p1;
    Points[2] = p2;

    Normal = normal;

    //these baricentric values are static and can be precalculated
    v0 = (p2 - p0);
    v1 = (p1 - p0);

    // v0 runs toward p2 and v1 toward p1; these dot products depend only on the corners, so
    // Barycentric reuses them.
    d00 = Vector3.Dot(v0, v0);
    d01 = Vector3.Dot(v0, v1);
    d11 = Vector3.Dot(v1, v1);
  }

  public void DrawDebug(Color color, float duration = 0)
  {
    Debug.DrawLine(p0, p1, color, duration);
    Debug.DrawLine(p1, p2, color, duration);
    Debug.DrawLine(p2, p0, color, duration);

    Debug.DrawRay((p0 + p1 + p2) / 3, Normal, color, duration);
  }

  /// <summary>
  /// Returns (u, v) such that a point in the triangle plane equals p0 + u*(p2-p0) + v*(p1-p0); p0 +
  /// 0.25*(p2-p0) + 0.5*(p1-p0) gives (0.25, 0.5), inside because both are non-negative and sum to
  /// 0.75.
  /// </summary>
  public Vector2 Barycentric(Vector3 point)
  {
    Vector3 v2 = point - p0;

    float d20 = Vector3.Dot(v0, v2);
    float d21 = Vector3.Dot(v1, v2);
    float denominator = 1.0f / (d00 * d11 - d01 * d01);

    float u = (d11 * d20 - d01 * d21) * denominator;
    float v = (d00 * d21 - d01 * d20) * denominator;

    return new Vector2(u, v);

  }

}
