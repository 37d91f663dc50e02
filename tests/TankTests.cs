/*
 * xUnit tests for a tank bounded by triangles: the room scene from Scenes.Triangles is checked for
 * inward-facing walls and spawned boids, Triangle is checked for barycentric coordinates and
 * equality, and a floor triangle is checked for how it steers boids.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class TankTests
{
    [Fact]
    public void FinderScansTheRoomAndItsTankKeepsTheBoidsInside()
    {
        TriangleTank tank = Scenes.Triangles();

        Assert.Equal(12, tank.Triangles.Count);
        // Each triangle's normal must have a positive dot product with the vector from its
        // centroid to the room centre, so every wall faces inward.
        Assert.All(tank.Triangles, t => Assert.True(Vector3.Dot(t.Normal, Scenes.RoomCentre - (t.p0 + t.p1 + t.p2) / 3) > 0));
        Near.Equal(Scenes.RoomCentre, tank.transform.position);
        Assert.Equal(20, tank.Boids.Count);
        Transform room = Object.FindObjectsOfType<MeshCollider>().Single().transform;
        Assert.All(tank.Boids, b => Assert.True(Scenes.Inside(room, b.transform.position)));
        // At least one boid lies more than 2 from the centre, so spawning is not collapsed onto
        // one point.
        Assert.Contains(tank.Boids, b => Vector3.Distance(b.transform.position, Scenes.RoomCentre) > 2);
    }

    [Fact]
    public void TriangleGivesBarycentricCoordinatesAndComparesCornersInOrder()
    {
        Vector3 p0 = new Vector3(1, 0, 0), p1 = new Vector3(1, 4, 0), p2 = new Vector3(3, 0, 0);
        Triangle triangle = new Triangle(p0, p1, p2, Vector3.forward);

        Assert.Equal(new Vector2(0, 0), triangle.Barycentric(p0));
        Assert.Equal(new Vector2(1, 0), triangle.Barycentric(p2));
        Assert.Equal(new Vector2(0, 1), triangle.Barycentric(p1));
        // (1.5,2,0) minus p0 is (0.5,2); the edges are p2−p0=(2,0) and p1−p0=(0,4), giving 0.25
        // along the p2 edge and 0.5 along the p1 edge.
        Assert.Equal(new Vector2(0.25f, 0.5f), triangle.Barycentric(new Vector3(1.5f, 2, 0)));
        Assert.True(triangle == new Triangle(p0, p1, p2, Vector3.forward));
        Assert.False(triangle == new Triangle(p1, p2, p0, Vector3.forward));
        Assert.False(triangle.Equals(new Triangle(p0, p1, p2, Vector3.up)));
    }

    static ModernBoid Boid(Vector3 position, bool active)
    {
        ModernBoid boid = Scenes.Add<ModernBoid>("Boid");
        boid.transform.position = position;
        boid.DesiredHeading = new Vector3(1, -1, 0).normalized;
        boid.gameObject.SetActive(active);
        return boid;
    }

    [Fact]
    public void WallsTurnBoidsInFrontAndSendThoseBehindToTheCentre()
    {
        Engine.Reset();
        TriangleTank tank = Scenes.Add<TriangleTank>("Tank");
        tank.transform.position = new Vector3(0, 3, 0);
        tank.BoidPrefab = Boid(Vector3.zero, false);
        // A floor triangle at y=0 faces up, below the tank centre at y=3; in x,z its corners bound
        // the region where x+z<0.
        tank.Triangles.Add(new Triangle(new Vector3(-5, 0, -5), new Vector3(-5, 0, 5), new Vector3(5, 0, -5), Vector3.up));
        Scenes.Run(1);
        // Inactive, these boids take only the tank's check; the active one takes its own.
        ModernBoid front = Boid(new Vector3(-2, 0.3f, -2), false), behind = Boid(new Vector3(-2, -0.3f, -2), false);
        ModernBoid outside = Boid(new Vector3(4, 0.3f, 4), false), bumped = Boid(new Vector3(-2, 0.3f, -2), true);
        bumped.SetTank(tank);
        tank.Boids.AddRange(new[] { front, behind, outside });
        Scenes.Run(1, 0.2f);

        // front sits just above the plane inside the triangle, so its heading turns by 0.2 radians
        // toward the normal.
        Near.Equal(Vector3.RotateTowards(new Vector3(1, -1, 0).normalized, Vector3.up, 0.2f, 0), front.DesiredHeading);
        // behind sits below the plane, so it is sent toward the tank position.
        Near.Equal((tank.transform.position - behind.transform.position).normalized, behind.DesiredHeading);
        // At (4,4), x+z is 8, which lies outside the triangle, so the heading stays unchanged.
        Near.Equal(new Vector3(1, -1, 0).normalized, outside.DesiredHeading);
        Near.Equal(Vector3.up, bumped.DesiredHeading);
    }
}
