/*
 * Makes the attached SpriteRenderer flicker without end: six fade tweens chained through
 * OnComplete dip alpha to 0.95 and restore it to 1, each fade taking 0.05 s, after pauses of 4 s,
 * 1.6 s and 0.3 s, so one cycle lasts 6.2 s.
 */
using UnityEngine;
using NorvelixLibrary;
using DG.Tweening;

public class O_TitleBack : MonoBehaviour {

	void Start () {
		Play1();
	}
	
	void Play1 () {
		GetComponent<SpriteRenderer>().DOFade(0.95f, 0.05f).SetDelay(4f).OnComplete(()=>{
			Play2();
		});
	}
	
	void Play2 () {
		GetComponent<SpriteRenderer>().DOFade(1f, 0.05f).OnComplete(()=>{
			Play3();
		});
	}
	
	void Play3 () {
		GetComponent<SpriteRenderer>().DOFade(0.95f, 0.05f).SetDelay(1.6f).OnComplete(()=>{
			Play4();
		});
	}
	
	void Play4 () {
		GetComponent<SpriteRenderer>().DOFade(1f, 0.05f).OnComplete(()=>{
			Play5();
		});
	}
	
	void Play5 () {
		GetComponent<SpriteRenderer>().DOFade(0.95f, 0.05f).SetDelay(0.3f).OnComplete(()=>{
			Play6();
		});
	}
	
	void Play6 () {
		GetComponent<SpriteRenderer>().DOFade(1f, 0.05f).OnComplete(()=>{
			Play1();
		});
	}
	
}
