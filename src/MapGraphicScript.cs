/*
 * Animates three cylinder renderers as a repeating pulse. Starting from the small one alone, the
 * medium one appears after one second and the large one after another second, and all three stay
 * visible for three seconds. Update starts the coroutine again each time isRunning clears, so only
 * one cycle runs at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapGraphicScript : MonoBehaviour
{
    public GameObject cylinderSmall, cylinderMedium, cylinderLarge;
    Renderer small, medium, large;

    bool isRunning;
    // Start is called before the first frame update
    void Start()
    {
        small = cylinderSmall.GetComponent<Renderer>();
        medium = cylinderMedium.GetComponent<Renderer>();
        large = cylinderLarge.GetComponent<Renderer>();

        medium.enabled = false;
        large.enabled = false;

        isRunning = true;
        StartCoroutine(cycleCylinders());
    }

    // Update is called once per frame
    void Update()
    {
        if (!isRunning)
        {
            isRunning = true;
            StartCoroutine(cycleCylinders());
        }
    }

    IEnumerator cycleCylinders()
    {
        medium.enabled = false;
        large.enabled = false;

        // WaitForSeconds uses scaled time, so the cycle halts while Time.timeScale is 0.
        yield return new WaitForSeconds(1f);
        medium.enabled = true;
        yield return new WaitForSeconds(1f);
        large.enabled = true;
        yield return new WaitForSeconds(3f);

        isRunning = false;
    }
}
