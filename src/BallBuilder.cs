/*
 * On start, rebuilds this object as a randomly chosen ball from the library.
 */
using UnityEngine;
using IxdaBex;

public class BallBuilder : MonoBehaviour
{
    public BallLibrary library;

    void Start()
    {
        library.RandomBall.Build(gameObject);
    }
}
