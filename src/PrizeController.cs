/*
 * Runs a floating bonus icon that drifts inside a rectangle of viewport coordinates and gives a
 * reward when touched or clicked. Update drives a three-state machine. FadeIn raises the icon's
 * alpha, Wait bounces it and rotates its prize type until waitTime runs out, and FadeOut either
 * fades the icon or, after a hit, floats reward text upward before destroying the object.
 * ActivePrize applies the reward through ScoreController and RecordController, and Hide lets other
 * code force the fade-out early.
 */
using UnityEngine;

public class PrizeController : MonoBehaviour
{
	/// <summary>
	/// Indexed by type, so slots 0, 1 and 2 must hold the score, combo and grade icons in the order
	/// ActivePrize expects.
	/// </summary>
	public Texture2D[] prizeIcons = new Texture2D[prizeTypes];
	
	public const int prizeTypes = 3;
	private const int
		PRIZE_SCORE = 10000,
		PRIZE_COMBO = 10;
	private const float 
		PRIZE_GRADE = 0.2f,
		TEXTURE_FADE_SPEED = 2f, 
		TEXTURE_TEXT_SPEED = 1f;
	
	/// <summary>
	/// Viewport units: x spans 0.15 to 0.65 and y spans 0.6 to 0.78.
	/// </summary>
	private readonly Rect MOVE_AREA = new Rect(0.15f, 0.6f, 0.5f, 0.18f);
	private float waitTime = 12f;
	
	private ScoreController scoreController;
	private Rect prizePos;
	private UIState state;
	private Color 
		fullTextureColor,clearTextureColor,
		fullTextColor,clearTextColor;
	private Vector3 orgPos;
	private Vector3 newPos;
	private int type, orgType;
	private float 
		clickDistance, 
		xSpeed, ySpeed,
		time;
	
	void Start()
	{
		scoreController = GameObject.Find("Score Board(Clone)").GetComponent<ScoreController>();
		
		// The clear colors keep the original RGB with alpha 0, so the Lerp calls fade only
		// transparency.
		fullTextureColor = clearTextureColor = guiTexture.color;
		fullTextColor = clearTextColor = guiText.color;
		clearTextureColor.a = clearTextColor.a = 0;
		
		xSpeed = 0.05f;
		ySpeed = 0.05f;
		
		//  Setting new size for screen control
		Vector3 size;
		// GetComponentsInChildren includes this object's own GUITexture, so the clickDistance read
		// just after already uses the reduced width.
		foreach (GUITexture guiTexture in GetComponentsInChildren<GUITexture>()) {
			size = guiTexture.transform.localScale;
			size.x /= Device.screenFactor;
			guiTexture.transform.localScale = size;
		}
		clickDistance = transform.localScale.x;
		// The integer overload of Random.Range excludes its maximum, giving a type from 0 to 2.
		type = orgType = Random.Range(0, prizeTypes);
		guiTexture.texture = prizeIcons[type];
	}
	
	void OnEnable()
	{
		//  Reset position and visibility
		Vector3 position = new Vector3(Random.Range(MOVE_AREA.xMin, MOVE_AREA.xMax), 
		                               Random.Range(MOVE_AREA.yMin, MOVE_AREA.yMax), 
		                               transform.position.z);
		transform.position = position;
		
		guiTexture.enabled = true;
		guiText.enabled = false;
		
		time = 0;
		state = UIState.FadeIn;
		
	}

	// Update is called once per frame
	void Update()
	{
		CheckClick();
		switch(state)
		{
		case UIState.FadeIn:
			// At speed 2 the fade-in completes after half a second.
			time += TEXTURE_FADE_SPEED * Time.deltaTime;
			
			Move();
			guiTexture.color = Color.Lerp(clearTextureColor, fullTextureColor, time);
			
			if(time >= 1)
			{
				time = 0;
				state = UIState.Wait;
			}
			break;
		case UIState.FadeOut:
			// After a hit the icon is disabled, so only the text branch runs, which lasts one
			// second and lifts the text 0.1 of the screen.
			if(guiTexture.enabled)
			{
				time += TEXTURE_FADE_SPEED * Time.deltaTime;
				Move();
				guiTexture.color = Color.Lerp(fullTextureColor, clearTextureColor, time);
			}
			if(guiText.enabled)
			{
				time += TEXTURE_TEXT_SPEED * Time.deltaTime;
				guiText.color = Color.Lerp (fullTextColor, clearTextColor, time);
				
				transform.position = Vector3.Lerp(orgPos, newPos, time);
			}	
			if(time >= 1)
			{
				Destroy(gameObject);
			}	
			break;
		case UIState.Wait:
			time += Time.deltaTime;
			Move();
			if(time >= waitTime)
			{
				time = 0;
				state = UIState.FadeOut;
			}
			else 
			{
				// The type advances every three seconds from the starting one, for example orgType
				// 2 at time 4 gives (int)3.33 % 3 = 0.
				int nextType = (int) (orgType + time / 3) % prizeTypes;
				if(nextType != type)
				{
					type = nextType;
					guiTexture.texture = prizeIcons[type];
				}
			}
			break;
		}
	}
	
	void Move()
	{
		Vector3 pos = transform.position;
		
		//	Move x
		pos.x += Time.deltaTime * xSpeed;
		// Reverses only while heading toward the crossed edge, so a position past the edge does
		// not flip direction on every frame.
		if((xSpeed > 0 && pos.x >= MOVE_AREA.xMax) || (xSpeed < 0 && pos.x <= MOVE_AREA.xMin))
			xSpeed *= -1;
		
		//	Move y
		pos.y += Time.deltaTime * ySpeed;
		if((ySpeed > 0 && pos.y >= MOVE_AREA.yMax) || (ySpeed < 0 && pos.y <= MOVE_AREA.yMin))
			ySpeed *= -1;
		
		transform.position = pos;
	}
	
	void CheckClick()
	{
		// Visible text means the prize was already taken, and the loop condition stops after the
		// first touch that hits it.
		if(guiText.enabled) 
			return;
		
		//	Ios or Android
		Vector2 touchPos;
		for(int i = 0; i < Input.touchCount && !guiText.enabled; i++)
		{
			touchPos = Input.touches[i].position;
			// Touch pixels are normalized to viewport units to compare with the transform
			// position.
			float x 		= touchPos.x / Screen.width;
			float y			= touchPos.y / Screen.height;
			Vector2 touch 	= new Vector2(x, y);
			Vector2 center 	= new Vector2(transform.position.x,	transform.position.y);
			
			if(Vector2.Distance(touch, center) <= clickDistance)
				ActivePrize();
		}
		
		//	Computer
		if(Input.touchCount == 0 && Input.GetMouseButtonDown(0))
		{
			touchPos = Input.mousePosition;
			float x 		= touchPos.x / Screen.width;
			float y			= touchPos.y / Screen.height;
			Vector2 touch 	= new Vector2(x, y);
			Vector2 center 	= new Vector2(transform.position.x,	transform.position.y);
			
			if(Vector2.Distance(touch, center) <= clickDistance)
				ActivePrize();
		}
	}
	
	void ActivePrize()
	{
		switch(type)
		{
		case 0:
			guiText.text = "+" + PRIZE_SCORE.ToString("N0");
			scoreController.AddScorePrize(PRIZE_SCORE);
			break;
		case 1:
			guiText.text = "+" + PRIZE_COMBO.ToString("N0") + " COMBO";
			scoreController.AddComboPrize(PRIZE_COMBO);
			break;
		case 2:
			guiText.text = "+GRADE";
			scoreController.AddGradePrize(PRIZE_GRADE);
			break;
		}
		
		RecordController.CheckPrizes(type);
		
		// The text rises from the hit point to 0.1 above it during FadeOut.
		orgPos = newPos = transform.position;
		newPos.y += 0.1f;
		guiTexture.enabled = false;
		guiText.enabled = true;
		
		audio.Play();
		time = 0;
		state = UIState.FadeOut;
	}
	
	/// <summary>
	/// Takes effect only during Wait, the state in which waitTime is compared.
	/// </summary>
	public void SetWaitTime(float time)
	{
		waitTime = time;
	}
	
	public void Hide()
	{
		// Resetting time starts the fade from full opacity even if FadeIn was mid-way.
		time = 0;
		state = UIState.FadeOut;	
	}
}
