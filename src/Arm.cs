/*
 * Poses an arm-and-rod linkage from one openness value, also in the editor. Each arm is turned to
 * openPct times maxAngle, the top bracket is lifted to the height the linkage reaches, and each
 * rod is turned to meet it; every arm writes the same topBracket, so the last arm in the list sets
 * its height.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class Arm : MonoBehaviour
{
    [Serializable]
    public struct Parts
    {
        public Transform arm;
        public Transform rod;
        public Transform armRodPivot;
        public Transform rodArmPivot;
    }

    public Transform centre;
    public Transform topBracket;

    public List<Parts> arms;

    [Range(0, 1)]
    public float openPct;
    float lastPct;

    public float maxAngle = 45f;

    void Update()
    {
        if (openPct != lastPct)
        {
            // Recomputing only on change keeps the geometry from being redone every frame.
            lastPct = openPct;
            SetArmAngles();
        }
    }

    void SetArmAngles()
    {
        foreach (Parts arm in arms)
        {
            SetArmAngles(arm);
        }
    }

    void SetArmAngles(Parts arm)
    {
        float angle = openPct * maxAngle;

        arm.arm.localRotation = Quaternion.Euler(0, 0, angle);

        Vector3 rodPos = arm.rod.position;
        Vector3 armPos = arm.arm.position;
        Vector3 armPivotPos = arm.armRodPivot.position;
        Vector3 rodPivotPos = arm.rodArmPivot.position;

        float armRodDist = Vector3.Distance(armPos, armPivotPos);
        float rodArmDist = Vector3.Distance(rodPos, rodPivotPos);


        Ray rodPivotRay = new Ray(rodPos, armPos - rodPos);

        // The cross product of the unit ray direction with the offset gives the arm pivot's
        // perpendicular distance from the rod–arm line; Pythagoras then splits each link into its
        // length along that line.
        float rodArmDistToRayCentre = Vector3.Cross(rodPivotRay.direction, (armPivotPos - rodPivotRay.origin)).magnitude;

        float rx1Dist = Mathf.Sqrt(armRodDist * armRodDist - rodArmDistToRayCentre * rodArmDistToRayCentre);
        float rx2Dist = Mathf.Sqrt(rodArmDist * rodArmDist - rodArmDistToRayCentre * rodArmDistToRayCentre);

        float dist = rx1Dist + rx2Dist;
        topBracket.localPosition = new Vector3(0, dist, 0);

        // Law of cosines on the triangle rodArmDist, dist, armRodDist: with all three equal to 1
        // the cosine is 0.5, giving 60°.
        float rodAngle = Mathf.Acos((rodArmDist * rodArmDist + dist * dist - armRodDist * armRodDist) / (2 * rodArmDist * dist)) * Mathf.Rad2Deg;
        arm.rod.localRotation = Quaternion.Euler(0, 0, rodAngle);

    }
}
