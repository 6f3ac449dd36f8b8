/*
 * Holds the set of balls in a fixed order and resolves them by index, by key, at random or as the
 * saved current choice. Every index refers to the order set in OnEnable, and CurrentBall reads and
 * writes the key kept in SavedData.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace IxdaBex
{
    [CreateAssetMenu(fileName = "BallLibrary", menuName = "Slidey Ball/Ball Library", order = 0)]
    public class BallLibrary : ScriptableObject, IEnumerable<Ball>
    {
        public Ball[] m_balls;

        void OnEnable()
        {
            // Sorts by the tier's enum name joined with the asset name, so Tier1Marble comes
            // before Tier2Apple and tiers group first.
            m_balls = m_balls.OrderBy(b => string.Format("{0}{1}", b.ballTier, b.name)).ToArray();
        }

        public Ball Get(int ballIndex)
        {
            return m_balls[ballIndex];
        }

        public Ball Get(string ballKey)
        {
            foreach (var ball in m_balls)
            {
                if (ball.ballKey == ballKey)
                    return ball;
            }

            // Unknown keys fall back to the first ball, so the library needs at least one ball.
            return m_balls[0];
        }

        public IEnumerable<string> BallKeys
        {
            get
            {
                foreach (Ball ball in this)
                    yield return ball.ballKey;

            }
        }

        IEnumerator<Ball> IEnumerable<Ball>.GetEnumerator()
        {
            return ((IEnumerable<Ball>)m_balls).GetEnumerator();
        }

        public IEnumerator GetEnumerator()
        {
            return ((IEnumerable<Ball>)m_balls).GetEnumerator();
        }

        public int NumBalls => m_balls.Length;

        public Ball RandomBall
        {
            get
            {
                return m_balls[UnityEngine.Random.Range(0, m_balls.Length)];
            }
        }

        public Ball CurrentBall {
            get
            {
                return Get(SavedData.CurrentBall);
            } 
            set
            {
                SavedData.CurrentBall = value.ballKey;
            }
        }

        public int CurrentBallIndex {
            get
            {
                // CurrentBall always returns an element of m_balls, so this gives its position in
                // the sorted order.
                return Array.IndexOf(m_balls, CurrentBall);
            }
        }
    }
}
