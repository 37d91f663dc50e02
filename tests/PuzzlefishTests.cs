/*
 * Drives the fish-swarm simulation through scenes from the Scenes helpers and checks breeding,
 * culling, wall pushes, gametes and containment. Each test reads its results after Scenes.Run
 * advances frames, and velocities are rounded to three places so they can be compared exactly.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PuzzlefishTests
{
    [Fact]
    public void SwarmBreedsWildFishCullsAdoptsDetachesAndKills()
    {
        var run = Scenes.Puzzlefish();
        Genome mother = run.swarm.mother, father = run.swarm.father;

        Assert.Equal(6, run.swarm.Fish.Count);
        // Bred fish are the ones with alleles; the starting fish keep empty arrays.
        Genome[] wild = run.swarm.Fish.Select(f => f.GetComponent<Genome>()).Where(g => g.AllelesA.Length > 0).ToArray();
        Assert.NotEmpty(wild);
        foreach (Genome genome in wild)
            for (int i = 0; i < 3; i++)
            {
                // For each gene, allele A comes from the mother's pair and allele B from the
                // father's.
                Assert.Contains(genome.AllelesA[i], new[] { mother.AllelesA[i], mother.AllelesB[i] });
                Assert.Contains(genome.AllelesB[i], new[] { father.AllelesA[i], father.AllelesB[i] });
            }
        Assert.InRange(run.farthest, 3, 5);
        Assert.Null(run.removed.Owner);
        Assert.True(run.removed);
        Assert.DoesNotContain(run.removed, run.swarm.Fish);
        Assert.False(run.killed);
        // No timer and no father: only the starting fish, with no genes set.
        Assert.Equal(3, run.quiet.Fish.Count);
        Assert.All(run.quiet.Fish, f => Assert.Empty(f.GetComponent<Genome>().AllelesA));
    }

    [Fact]
    public void TimedSpawningKeepsLeftoverTimeAndOneFishIsCulledAFrame()
    {
        Engine.Reset();
        PuzzlefishSimulation timed = Scenes.Swarm("Timed", 0, 100, 0.5f);
        PuzzlefishSimulation full = Scenes.Swarm("Full", 0, 2, 0);
        for (int i = 0; i < 4; i++)
            full.AddFish(true);
        Scenes.Run(1, 0.375f);
        // Four fish in a swarm that settles at two: one frame removes only one of them.
        Assert.Equal(3, full.Fish.Count);
        Scenes.Run(7, 0.375f);

        // 3 seconds in steps of 0.375: a timer reset to zero would spawn 4 times.
        Assert.Equal(5, timed.Fish.Count);
        // Further frames bring the count down to two and hold it there.
        Assert.Equal(2, full.Fish.Count);
    }

    [Fact]
    public void WallPushesFullyWithinRadiusAndBehindAndLessAcrossTheRamp()
    {
        PuzzlefishWall wall = Scenes.PuzzlefishWall();

        // Speeds along the wall normal: full, then 0.75 and 0.5 across the ramp, none past it, and
        // full again for the fish behind.
        Assert.Equal(new[] { 1f, 0.75f, 0.5f, 0f, 1f }, wall.Owner.Fish.Select(f => (float)System.Math.Round(Vector3.Dot(f.Velocity, wall.normalVector), 3)));
    }

    [Fact]
    public void GameteTakesEachGeneFromEitherSet()
    {
        Genome genome = Scenes.Add<Genome>("Genome");
        genome.AllelesA = new float[] { 1, 2, 3 };
        genome.AllelesB = new float[] { 4, 5, 6 };
        float[][] gametes = Enumerable.Range(0, 40).Select(i => genome.GenerateGamete()).ToArray();

        for (int i = 0; i < 3; i++)
        {
            Assert.All(gametes, g => Assert.Contains(g[i], new[] { genome.AllelesA[i], genome.AllelesB[i] }));
            Assert.Contains(gametes, g => g[i] == genome.AllelesA[i]);
            Assert.Contains(gametes, g => g[i] == genome.AllelesB[i]);
        }
    }

    [Fact]
    public void ContainmentRampsUpPastSpawnRadiusAndSpeedIsCapped()
    {
        Engine.Reset();
        PuzzlefishSimulation swarm = Scenes.Swarm("Swarm", 0, 10, 0);
        foreach (float x in new[] { 2f, 4f, 10f, 0f })
        {
            PuzzlefishMotion fish = swarm.AddFish(Object.Instantiate(swarm.BoidPrefab));
            fish.transform.position = new Vector3(x, 0, 0);
            fish.Velocity = x == 0 ? new Vector3(0, 10, 0) : Vector3.zero;
        }
        Scenes.Run(1, 0.1f);

        // Summing x and y reads each fish's single moving axis: no pull at x 2, −0.2 at 4 and −0.4
        // at 10 toward the centre, and the fish moving up at 10 is cut to a speed of 2.
        Assert.Equal(new[] { 0f, -0.2f, -0.4f, 2f }, swarm.Fish.Select(f => (float)System.Math.Round(f.Velocity.x + f.Velocity.y, 3)));
    }
}
