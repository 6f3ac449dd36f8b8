/*
 * A reward asset that grants one ball when collected and shows that ball, spinning, as its icon.
 */
using UnityEngine;
using IxdaBex;

[CreateAssetMenu(fileName = "Reward", menuName = "Slidey Ball/Ball Reward", order = 1)]
public class BallReward : Reward
{
	public Ball ball;

	public override void DoCollect()
	{
		SavedData.PurchaseBall(ball);
	}

	public override GameObject InstantiateIcon(Transform parent)
	{
		GameObject o = ball.Build(null);
		// Assigning parent keeps the world position, so the local position and rotation are set
		// afterwards to put the ball at the parent's origin.
		o.transform.parent = parent;
		o.transform.localPosition = Vector3.zero;
		o.transform.localRotation = Quaternion.Euler(0, 90f, 0);
		IxdaBex.Common.Rotator rot = o.AddComponent<IxdaBex.Common.Rotator>();
		rot.m_rotatePerSec = new Vector3(0, -180f, 0) * ball.pickerRotationSpeed;
		rot.ignoreTimeScale = true;
		return o;
	}
}
