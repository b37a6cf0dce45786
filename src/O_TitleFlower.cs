/*
 * Sways the object about z without end: a randomly delayed yoyo toward move1Angle played four
 * times, which ends where it began, then turns to move2Angle, then to -move1Angle.
 */
using UnityEngine;
using NorvelixLibrary;
using DG.Tweening;

public class O_TitleFlower : MonoBehaviour {

	public float move1Angle;
	public float move2Angle;

	void Start () {
		Move1();
	}
	
	void Move1 () {
		transform.DORotate(new Vector3(0f, 0f, move1Angle), 2f).SetDelay(Random.Range(0.1f, 0.4f)).SetLoops(4, LoopType.Yoyo).OnComplete(()=>{
			Move2();
		});
	}
	
	void Move2 () {
		transform.DORotate(new Vector3(0f, 0f, move2Angle), 4f).OnComplete(()=>{
			Move3();
		});
	}
	
	void Move3 () {
		transform.DORotate(new Vector3(0f, 0f, -move1Angle), 3f).OnComplete(()=>{
			Move1();
		});
	}

}
