/*
 * Shows the Android promotion through a static Java helper call at most once per process, because
 * the static showCount blocks later requests.
 */
using UnityEngine;


public class TelbetorPromo {

	private static int showCount = 0;

	public static void RequestTelbetorPromo(){
		if (showCount > 0)
			return;
		showCount++;
		TelbetorPromotionAndroid.Show ();
	}
}

class TelbetorPromotionAndroid{

	public static void Show(){
		using (AndroidJavaClass javaClass = new AndroidJavaClass ("com.telbetor.promotion.Unity3d.Unity3dHelper")) {
			javaClass.CallStatic ("showPromotion");
		}
	}

}
