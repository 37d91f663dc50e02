using UnityEngine;

public class PuzzlefishBreeding : MonoBehaviour
{
    /// <summary>
    /// The fish's Genome takes one allele set from each parent's gamete.
    /// </summary>
    public void SetGenes(float[] gameteA, float[] gameteB)
    {
        Genome genome = GetComponent<Genome>();
        genome.AllelesA = gameteA;
        genome.AllelesB = gameteB;
    }
}
