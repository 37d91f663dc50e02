using UnityEngine;

public class Genome : MonoBehaviour
{
    // Two allele sets, one from each parent; index i holds gene i.
    public float[] AllelesA = new float[0];
    public float[] AllelesB = new float[0];

    /// <summary>
    /// One allele set for a child: each gene's allele comes at random from one of the two sets.
    /// </summary>
    public float[] GenerateGamete()
    {
        float[] gamete = new float[AllelesA.Length];
        for (int i = 0; i < gamete.Length; i++)
        {
            gamete[i] = Random.Range(0, 2) == 0 ? AllelesA[i] : AllelesB[i];
        }
        return gamete;
    }
}
