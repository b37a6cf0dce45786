/*
 * Makes the attached UI Image flicker without end: six fade tweens chained through OnComplete dip
 * alpha to 0.7 and restore it to 1, each fade taking 0.05 s, after pauses of 4 s, 1.6 s and 0.3 s.
 */
using UnityEngine;
using NorvelixLibrary;
using DG.Tweening;
using UnityEngine.UI;

public class O_TitleName : MonoBehaviour {
	
	void Start () {
		Play1();
	}
	
	void Play1 () {
		GetComponent<Image>().DOFade(0.7f, 0.05f).SetDelay(4f).OnComplete(()=>{
			Play2();
		});
	}
	
	void Play2 () {
		GetComponent<Image>().DOFade(1f, 0.05f).OnComplete(()=>{
			Play3();
		});
	}
	
	void Play3 () {
		GetComponent<Image>().DOFade(0.7f, 0.05f).SetDelay(1.6f).OnComplete(()=>{
			Play4();
		});
	}
	
	void Play4 () {
		GetComponent<Image>().DOFade(1f, 0.05f).OnComplete(()=>{
			Play5();
		});
	}
	
	void Play5 () {
		GetComponent<Image>().DOFade(0.7f, 0.05f).SetDelay(0.3f).OnComplete(()=>{
			Play6();
		});
	}
	
	void Play6 () {
		GetComponent<Image>().DOFade(1f, 0.05f).OnComplete(()=>{
			Play1();
		});
	}

}
