using UnityEngine;

public class CTestCalculate : MonoBehaviour
{
	public CTestCalculate()
	{
	}

	// Use this for initialization
	void Start()
	{
		var aa = new Vector3(0,0,1);
		var bb = new Vector3(1,0,1);
		var cc = bb.normalized;

		// a와 b의 dot 연산은 a와의 투영 연산 값이다 = 빗변이 b이다.
		var dot = Vector3.Dot( aa, cc );
		Debug.Log( dot );

		// Projects aa onto the unit vector cc: dot is about 0.707, so inv_a is about (0.5, 0, 0.5)
		// and its distance to aa about 0.707.
		var inv_a = cc * dot;

		var pl = GameObject.CreatePrimitive( PrimitiveType.Sphere );
		pl.transform.localScale = new Vector3( 0.2f, 0.2f, 0.2f);

		pl.transform.position = inv_a;

		Debug.Log( (inv_a-aa).magnitude);

	}
	
	// Update is called once per frame
	void Update()
	{
	
	}
}
