/*
 * SetStep shows only the pointer for the given 1-based step and hides the rest; 0, or a step past
 * the end, hides them all.
 */
using UnityEngine;

public class TutorialMap : MonoBehaviour
{
    public static TutorialMap instance;

    public GameObject[] steps;   // each step's pointer, from step 1 on

    void Awake()
    {
        instance = this;
    }

    public void SetStep(int step)
    {
        for (int i = 0; i < steps.Length; i++)
        {
            steps[i].SetActive(i + 1 == step);
        }
    }
}
