using System.Collections.Generic;
using UnityEngine;

public class PuzzlefishSimulation : MonoBehaviour
{
    public PuzzlefishMotion BoidPrefab;

    public int MaxFish;
    public int StartingFish;
    public float SpawnRadius;
    public float ContainmentRamp;
    public float ContainmentStrength;
    public float SpawnTime = 0;

    private float timeSinceLastSpawnTick = 0;

    public List<PuzzlefishMotion> Fish = new List<PuzzlefishMotion>();
    public Genome mother;
    public Genome father;

    
    public int OpenSlots
    {
        // Goes negative while Fish holds more than MaxFish, until Update has culled the surplus.
        get { return MaxFish - Fish.Count; }
    }

    // Use this for initialization
    void Start()
    {
        for (int i = 0; i < StartingFish; i++)
        {
            AddFish(true);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
        timeSinceLastSpawnTick += Time.deltaTime;
        
        // A SpawnTime of 0 turns timed spawning off. Subtracting SpawnTime instead of zeroing the
        // timer keeps leftover time, so the average rate stays one fish per SpawnTime.
        if (timeSinceLastSpawnTick > SpawnTime && SpawnTime != 0)
        {
            timeSinceLastSpawnTick -= SpawnTime;

            AddFish(true);
        }
        // Only one fish is culled per frame, so an overflow of several fish takes as many frames
        // to trim.
        if (Fish.Count > MaxFish)
        {
            KillFish();
        }
    }
    public PuzzlefishMotion AddFish(bool wild = false)
    {
        PuzzlefishMotion newFish = Instantiate(BoidPrefab, transform.position + Random.insideUnitSphere * SpawnRadius, Quaternion.identity);
        newFish.Setup( Random.insideUnitSphere * newFish.MaxVelocity, this);
        //Only spawn wild fish using the setup for mother and father fish.
        //Because if the fish is added via Add Fish(x), it will have those genes assigned later
        if (wild && mother != null && father != null) 
        {
            //We now have two parents. We should be able to breed them.
            PuzzlefishBreeding breeding = newFish.GetComponent<PuzzlefishBreeding>();
            breeding.SetGenes(mother.GenerateGamete(), father.GenerateGamete());
        }
        Fish.Add(newFish);
        return newFish;
    }
    public PuzzlefishMotion AddFish(PuzzlefishMotion fish)
    {
        fish.Setup(Random.insideUnitSphere * fish.MaxVelocity, this);
        Fish.Add(fish);
        return fish;
    }

    public PuzzlefishMotion RemoveFish(PuzzlefishMotion fish)
    {
        // The fish is detached from this swarm but not destroyed; the caller keeps it.
        fish.Owner = null;
        Fish.Remove(fish);
        return fish;
    }
    public void KillFish()
    {
        // Integer Random.Range excludes the upper bound, so target is a valid index whenever Fish
        // is not empty.
        int target = Random.Range(0, Fish.Count);
        Destroy(Fish[target].gameObject);
        Fish.RemoveAt(target);
    }
    public void KillFish(PuzzlefishMotion fish)
    {
        Destroy(fish.gameObject);
        Fish.Remove(fish);
    }
}
