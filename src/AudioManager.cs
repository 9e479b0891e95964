/*
 * Keeps two pools of AudioSource channels, one for music and one for SFX, created as child objects
 * in Awake. PlayClip lends each sound the first free channel. A channel goes back to its free list
 * when a non-looping clip's length has elapsed, when StopClip stops a looping one, or when
 * FreeAllSources rebuilds the lists. Fades and pitch ramps run as coroutines. The main-music
 * playlist chains itself through Invoke after each track. Volumes follow the SettingsManager music
 * and SFX switches, and Update resets the coin pitch through a GameManager-driven timer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class AudioManager:MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake, so callers must run after it; a later AudioManager overwrites it.
	/// </summary>
	public static AudioManager Instance;

	
	//--MUSIC SETTINGS--------------------------------------------

	public int musicChannels = 1;
	public float musicDefaultVolume = 1;

	/// <summary>
	/// PlayMainMusicQueued forces SHUFFLE_OFF when mainMusic has only one clip.
	/// </summary>
	public playOrder mainMusicPlayOrder;
	/// <summary>
	/// Written by PlayMainMusicQueued: in sequential mode it holds the index of the next track, in
	/// shuffle mode the one now playing; Start sets it to 0.
	/// </summary>
	[HideInInspector]
	public int mainMusicIndex;
	public AudioClip[] mainMusic;

	public bool playInGameMusicOnAwake;

	//------------------------------------------------------------


	//--SFX SETTINGS----------------------------------------------

	public int sfxChannels = 5;
	public float sfxDefaultVolume = 1;
		
	//Gameplay

	public AudioClip MG1ChangeLane;


	//Hook

	public AudioClip hookMusic;
	public AudioClip hookGrab;
	public AudioClip hookPrize;

	
	//Pickups

	public AudioClip coinPickup;
	/// <summary>
	/// Update resets this to coinPitchMinMax.x once acumCoinPitchTime reaches maxCoinPitchTime.
	/// </summary>
	public float coinPitch = 1;
	public Vector2 coinPitchMinMax;
	public float coinPitchIncrease = 0.02f;
	public AudioClip diamondPickup;

	//Minigame translation

	public AudioClip minigameSwitch;


	//Revive

	public AudioClip revive;

	//Powerups

	public AudioClip powerupPickup;
	
	public AudioClip powerupMagnet;
	public AudioClip powerupShield;
	public AudioClip powerupPig;
	public AudioClip powerupBoostMG1;
	public AudioClip powerupBoostMG2;
	public AudioClip powerupBoostMG4;
	//Collisions

	public AudioClip obsCollisionMetal;
	public AudioClip obsCollisionPlastic;
	public AudioClip obsCollisionRocks;
	public AudioClip obsCollisionSand;
	public AudioClip obsCollisionWood;
	public AudioClip obsCollisionAlbatross;
	public AudioClip obsCollisionBlowfish;
	public AudioClip obsCollisionDolfin;
	public AudioClip obsCollisionMedusa;
	public AudioClip obsCollisionMine;
	public AudioClip obsCollisionSquid;
	public AudioClip obsCollisionOctopuss;
	public AudioClip obsCollisionTortoise;
	public AudioClip obsCollisionHammock;
	public AudioClip obsCollisionVolley;
	public AudioClip obsCollisionShotLong;
	public AudioClip obsCollisionShotScreen;

	//-----------------------------------------------------------



	//--MENU MUSIC SETTINGS---------------------------------------

	public playOrder menuMusicPlayOrder;
	[HideInInspector]
	public int menuMusicIndex;
	public AudioClip[] menuMusic;
		
	/// <summary>
	/// Read in Start rather than Awake, so the channels already exist when the menu music is
	/// played.
	/// </summary>
	public bool playMenuMusicOnAwake = true;

	//------------------------------------------------------------


	//--MENU SFX SETTINGS-----------------------------------------

	//Jingles

	public AudioClip jingleEndGame;
	public AudioClip jingleNewRecord;
	
	//UI
	
	public AudioClip UIClick;
	public AudioClip UIBack;
	public AudioClip UIBuy;
	public AudioClip UIMission;
	public AudioClip UITrumpet;
	public AudioClip UITransition;

	//-----------------------------------------------------------








	//--PII-------------------------------------------------------

	private int musicIndex;
	/// <summary>
	/// Every channel of each kind; the free lists below are subsets of these arrays.
	/// </summary>
	private AudioSource[] musicSourceChannels;
	/// <summary>
	/// PlayClip always takes element 0 and removes it, so a channel is lent to one clip at a time
	/// until it is added back.
	/// </summary>
	private List<AudioSource> freeMusicChannels = new List<AudioSource>();
	internal List<AudioSource> freeSfxChannels = new List<AudioSource>();

	private AudioSource[] sfxSourceChannels;

	//Coin pitch
	private float acumCoinPitchTime;
	/// <summary>
	/// ModifyPitch checks this after each step, stops early keeping the current pitch, and clears
	/// it again.
	/// </summary>
	internal bool cancelModifyPitch;
	/// <summary>
	/// Write-only; setting it to 0 restarts the coin-pitch timer checked in Update.
	/// </summary>
	public float AcumCoinPitchTime
	{
		set {acumCoinPitchTime = value;}
	}
	public float maxCoinPitchTime = 1f;

	//Setters

	public void SetAllAudiosVolume(float volume, soundType type) //master volume
	{
		// Stops running fades and pitch ramps so none of them overwrites the volume set below.
		StopAllCoroutines ();
		// soundType.ALL matches no case and changes nothing.
		switch (type) {

			case soundType.MUSIC:
				for (int i=0; i<musicSourceChannels.Length; i++) {
					musicSourceChannels [i].volume = volume;
				}
				break;

			case soundType.SFX:
				for (int i=0; i<sfxSourceChannels.Length; i++) {
					sfxSourceChannels [i].volume = volume;
				}
				break;
		}
	}


	//--Public functions---------------------------------------------------------------------------------------

	public void PlayClip(AudioClip clip, bool loop, soundType type, bool unique, float? volume = null, float pitch = 1, fading fading = fading.NONE, float fadingTime = 0)
	{


		//Si unique, primero busca si el clip ya existe
		if (unique)
		{
			// With unique set, a channel already holding the clip is reused: left alone if
			// playing, restarted if stopped, and nothing is taken from the free list.
			switch (type) 
			{
			case soundType.MUSIC:
				//Busca entre los canales
				for (int i= 0; i < musicSourceChannels.Length; i++)
				{
						if(musicSourceChannels[i].clip == clip)
					{
						//Si lo encuentra y suena quit
						if(musicSourceChannels[i].isPlaying)
						{
							return;
						}
						else
						{
							//Si lo encuentra y no suena, play
							musicSourceChannels[i].Play();

							//Fix del bug de la música gigante
							if (!SettingsManager.instance.isMusicActive)
							{
								// Restarted music is forced silent while music is switched off,
								// whatever volume was asked for.
								musicSourceChannels[i].volume = 0;
							}
							else
							{
								if (volume != null)
									musicSourceChannels[i].volume = volume.Value;
								else
									musicSourceChannels[i].volume = musicDefaultVolume;
							}
							return;
						}
					}
				}
				break;



			case soundType.SFX:
				for (int i= 0; i < sfxSourceChannels.Length; i++)
				{
					if(sfxSourceChannels[i].clip == clip)
					{
						//Si lo encuentra y suena quit
						if(sfxSourceChannels[i].isPlaying)
						{
							return;
						}
						else
						{
							//Si lo encuentra y no suena, play
							sfxSourceChannels[i].Play();
							return;
						}
					}
				}
				break;

				//Si no lo encuentra se deja crear un audioSource nuevo
			}
		}






		//Coje el Audiosource de la lista correspondiente
		List<AudioSource> freeAs = new List<AudioSource> ();
		// For soundType.ALL freeAs stays the new empty list, so the count check below returns
		// without playing.
		switch (type) {

			case soundType.MUSIC:
				freeAs = freeMusicChannels;
				break;

			case soundType.SFX:
				freeAs = freeSfxChannels;
				break;
		}

		//Si no queda ningún audiosource del tipo, sale
		if (freeAs.Count<=0)
			return;

		//Le pasa los datos necesarios
		freeAs[0].loop = loop;
		freeAs[0].clip = clip;

		//Si además del clip se manda un parámetro fading, es que el clip quiere hacer fade in
		if (fading == fading.IN || fading == fading.INOUT) {
			
			// A fade-in starts silent and ramps to fv, the requested or default volume, or 0 when
			// that sound type is switched off.
			freeAs[0].volume = 0;

			float fv = 0;
			if (volume != null) 
			{
				fv = (float)volume;
			} else 
			{
				fv = (type == soundType.MUSIC)?musicDefaultVolume:sfxDefaultVolume;
			}

			//Comprueba si está activada la musica/sfx, el volumen tiene que ser 0
			if(SettingsManager.instance)
			{
				if(!SettingsManager.instance.isMusicActive && type == soundType.MUSIC)
				{
					fv = 0;
				}
				
				if(!SettingsManager.instance.isSFXActive && type == soundType.SFX)
				{
					fv = 0;
				}
			}

			StartCoroutine(ModifyVolume(freeAs[0], fv, fadingTime, false));
		}
		else
		{
			//Si no fading in
			if(clip.name == "get_coin")
			{
				// The clip named get_coin always plays at 0.5, ignoring the volume argument.
				freeAs[0].volume = 0.5f;
			}
			else if (volume != null) 
			{
				freeAs[0].volume = (float)volume;
			} else 
			{
				freeAs[0].volume = (type == soundType.MUSIC)?musicDefaultVolume:sfxDefaultVolume;
			}

			//Comprueba si está activada la musica/sfx, el volumen tiene que ser 0
			if(SettingsManager.instance)
			{
				if(!SettingsManager.instance.isMusicActive && type == soundType.MUSIC)
				{
					freeAs[0].volume = 0;
				}
				
				if(!SettingsManager.instance.isSFXActive && type == soundType.SFX)
				{
					freeAs[0].volume = 0;
				}
			}
		}


		//Si tiene que hacer fading out
		if (fading == fading.OUT || fading == fading.INOUT) {

			// For a non-looping clip ModifyVolume first waits clip length minus fadingTime, so the
			// fade ends with the clip: a 10 s clip with fadingTime 2 waits 8 s, then ramps to 0
			// over 2 s. INOUT starts both ramps.
			StartCoroutine(ModifyVolume(freeAs[0], 0, fadingTime, false));
		}

		//Set the pitch if needed
		freeAs[0].pitch = pitch;


		//Comienza la reproducción
		freeAs[0].Play();


		//Si no está en loop, pasa a la lista de libres cuando termina el clip
		if(!loop)
			StartCoroutine(FreeAudioSource(freeAs[0], type));

		//Lo saca de libres
		freeAs.RemoveAt (0);
	}
	
	/// <summary>
	/// Stops every playing channel of the type that holds the clip. Looping channels go back to the
	/// free list here; non-looping ones are left to the FreeAudioSource coroutine that PlayClip
	/// started, so they are not added twice. For music it also cancels the pending
	/// PlayMainMusicQueued call, so the playlist does not start again.
	/// </summary>
	public void StopClip(AudioClip clip, soundType type)
	{
		//Busca el Audiosource correspondiente y lo frena
		AudioSource[] audiosources = null;

		switch (type) 
		{

		case soundType.MUSIC:
			audiosources = musicSourceChannels;
			CancelInvoke("PlayMainMusicQueued");
			break;
			
		case soundType.SFX:
			audiosources = sfxSourceChannels;
			break;
		}

		for (int i=0; i<audiosources.Length; i++) {
			if(audiosources[i].isPlaying && audiosources[i].clip == clip)
			{
					// A clip that plays once has its channel given back by FreeAudioSource.
					bool freedByClipEnd = !audiosources[i].loop;
					// The loop flag is read first because it is cleared below.
					audiosources[i].Stop();
					audiosources[i].clip = null;
					audiosources[i].loop = false;
										
					//Lo devuelve a la lista de libres
					if (!freedByClipEnd)
					switch (type) 
					{

					case soundType.MUSIC:
						freeMusicChannels.Add(audiosources[i]);
						break;
						
					case soundType.SFX:
						freeSfxChannels.Add(audiosources[i]);
						break;
					}
			}
		}
	}
	
	/// <summary>
	/// GetSource finds only a channel that is playing the clip. For a non-looping source the wait
	/// before the ramp counts the full clip length from this call, and the source is stopped once
	/// it reaches 0.
	/// </summary>
	public void FadeOutClip(AudioClip clip, soundType type, float fadeTime)
	{	
		AudioSource src = GetSource(clip, type);
		if(src)
			StartCoroutine(ModifyVolume(src, 0, fadeTime, false));
	}

	public void SetPitch(AudioClip clip, soundType type, float pitch)
	{
		AudioSource src = GetSource(clip, type);
		if (src)
		{
			src.pitch = pitch;
		}
	}
	
	/// <summary>
	/// Ramps the pitch of the first playing channel with this clip; cancelModifyPitch can end the
	/// ramp early.
	/// </summary>
	public void PitchOutClip(AudioClip clip, soundType type, float finalPitch, float fadeTime)
	{
		AudioSource src = GetSource(clip, type);
		if(src)
			StartCoroutine(ModifyPitch(src, finalPitch, fadeTime));
	}

	/// <summary>
	/// Puts the next track on the first idle music channel and schedules itself for when that track
	/// ends. If no channel is idle nothing plays and the chain stops.
	/// </summary>
	public void PlayMainMusicQueued()
	{
		if (!SettingsManager.instance.isMusicActive) //si la música no está activada, no va a sonar
			return;

		//Error
		if (mainMusic.Length == 0) 
		{
			return;
		}

		// With one track the shuffle loop below could never pick an index that differs from the
		// last one.
		if (mainMusic.Length == 1) {
			mainMusicPlayOrder = playOrder.SHUFFLE_OFF;
		}

		switch(mainMusicPlayOrder)
		{
			case playOrder.SHUFFLE_OFF:
				for (int i=0; i<musicSourceChannels.Length; i++)
				{
					if(!musicSourceChannels[i].isPlaying)
					{
							// Example with 3 tracks and musicIndex 2: track 2 plays, the index
							// wraps to 0, and mainMusicIndex becomes 0.
							musicSourceChannels[i].clip = mainMusic[musicIndex];
							musicSourceChannels[i].volume = musicDefaultVolume;

							//Si no está activada la música no tiene que sonar
							if (!SettingsManager.instance.isMusicActive)
							{
								musicSourceChannels[i].volume = 0;
							}

							musicSourceChannels[i].Play();
							// Scheduled with Invoke so that StopClip for MUSIC can cancel it by
							// name; the extra 0.05 s lets the channel finish so it counts as idle.
							Invoke("PlayMainMusicQueued", mainMusic[musicIndex].length + 0.05f);

							musicIndex++;
							if(musicIndex >= mainMusic.Length)
							{
								musicIndex = 0;
							}

							mainMusicIndex = musicIndex;
						break;
					}
				}
			break;
				
			case playOrder.SHUFFLE_ON:

				for (int i=0; i<musicSourceChannels.Length; i++)
				{
					//Busca el primer channel de música que esté libre
					if(!musicSourceChannels[i].isPlaying)
					{
						// Rerolls until the pick differs from the previous track; the integer
						// Random.Range excludes its maximum, so picks run from 0 to Length-1.
						int previousIndex = musicIndex;

						//Coge un número distinto de index
						do
						{
							musicIndex = Random.Range(0, mainMusic.Length);
						}while(previousIndex == musicIndex);

						//Le da el clip que toque
						musicSourceChannels[i].clip = mainMusic[musicIndex];
						

						//Hace el play con la música y se llama a sí misma

						musicSourceChannels[i].Play();

						mainMusicIndex = musicIndex;

						Invoke("PlayMainMusicQueued", mainMusic[musicIndex].length + 0.05f);



						break;
					}
				}

			break;
		}
	}

	/// <summary>
	/// Rebuilds the free lists from the channels that are not playing, so a looping channel still
	/// sounding stays lent out. ALL rebuilds both lists.
	/// </summary>
	public void FreeAllSources(AudioManager.soundType type)
	{
		switch (type) {

		case AudioManager.soundType.MUSIC:

			freeMusicChannels.Clear();
			for (int i=0; i<musicSourceChannels.Length; i++) {
				if(!musicSourceChannels[i].isPlaying)
				{
					freeMusicChannels.Add(musicSourceChannels[i]);
				}
			}
			break;
			
		case AudioManager.soundType.SFX:

			freeSfxChannels.Clear();
			for (int i=0; i<sfxSourceChannels.Length; i++) {
				if(!sfxSourceChannels[i].isPlaying)
				{
					freeSfxChannels.Add(sfxSourceChannels[i]);
				}
			}
			break;
		case soundType.ALL:

			freeMusicChannels.Clear();
			for (int i=0; i<musicSourceChannels.Length; i++) {
				if(!musicSourceChannels[i].isPlaying)
				{
					freeMusicChannels.Add(musicSourceChannels[i]);
				}
			}
			
			freeSfxChannels.Clear();
			for (int i=0; i<sfxSourceChannels.Length; i++) {
				if(!sfxSourceChannels[i].isPlaying)
				{
					freeSfxChannels.Add(sfxSourceChannels[i]);
				}
			}
			break;
		}
	}




	/// <summary>
	/// Builds musicChannels and sfxChannels child AudioSources, all free at first; a count of 0
	/// leaves that pool empty.
	/// </summary>
	void Awake()
	{
		Instance = this;

		musicSourceChannels = new AudioSource[musicChannels];
		sfxSourceChannels = new AudioSource[sfxChannels];

		for (int i=0; i<musicChannels; i++) {

			GameObject tempObj = new GameObject(string.Format("Music_{0}", i));
			tempObj.transform.parent = this.transform;
			AudioSource tempAudioSource = tempObj.AddComponent<AudioSource>();
			tempAudioSource.playOnAwake = false;
			musicSourceChannels[i] = tempAudioSource;
			freeMusicChannels.Add(musicSourceChannels[i]);
		}

		for (int i=0; i<sfxChannels; i++) {

			GameObject tempObj = new GameObject(string.Format("SFX_{0}", i));
			tempObj.transform.parent = this.transform;
			AudioSource tempAudioSource = tempObj.AddComponent<AudioSource>();
			tempAudioSource.playOnAwake = false;
			sfxSourceChannels[i] = tempAudioSource;
			freeSfxChannels.Add(sfxSourceChannels[i]);
		}
	}

	/// <summary>
	/// With both flags set and only one music channel, the menu track takes that channel for good
	/// (it loops), so the in-game PlayClip finds no free channel and returns.
	/// </summary>
	void Start()
	{
		if (playMenuMusicOnAwake) {
						menuMusicIndex = 0;
						PlayClip (menuMusic [menuMusicIndex], true, soundType.MUSIC, true, null, 1, fading.NONE, 0);
				}
		if(playInGameMusicOnAwake)
		{
			mainMusicIndex = 0; 
			PlayClip(mainMusic[mainMusicIndex], true, soundType.MUSIC, true, null, 1, fading.NONE, 0);
		}
	}

	/// <summary>
	/// The timer runs only while a GameManager exists and is not paused. Once it passes the limit,
	/// the pitch and coinsInARow are reset every frame until AcumCoinPitchTime is set again.
	/// </summary>
	void Update()
	{
		if (GameManager.SharedInstance () && !GameManager.SharedInstance ().isPaused) {
			acumCoinPitchTime += Time.deltaTime;
			if(acumCoinPitchTime >= maxCoinPitchTime)
			{
					coinPitch = coinPitchMinMax.x;
					GameManager.SharedInstance ().coinsInARow = 0;
			}
		}


	}

	//--AuxFunctions----------------------------------------------------------------------------------------------        
	AudioSource GetSource(AudioClip clip, soundType type)
	{
		// Returns the first channel of the type that is playing this clip, otherwise null, which
		// includes soundType.ALL.
		switch (type) {
		case soundType.MUSIC:
			for (int i= 0; i < musicSourceChannels.Length; i++)
			{
				if(musicSourceChannels[i].clip == clip && musicSourceChannels[i].isPlaying)
				{
					return musicSourceChannels[i];
				}
			}
			break;
				
		case soundType.SFX:
			for (int i= 0; i < sfxSourceChannels.Length; i++)
			{
				if(sfxSourceChannels[i].clip == clip && sfxSourceChannels[i].isPlaying)
				{
					return sfxSourceChannels[i];
				}
			}
			break;
		}
		return null;
	}

	/// <summary>
	/// Linear ramp: the step is fixed from the first frame, (final − initial) / fadingTime ×
	/// deltaTime, and each step waits one deltaTime. For example, 0 to 1 over 2 s at 0.02 s frames
	/// adds 0.01 about 100 times. The volume then snaps to the target, and a target of 0 stops the
	/// source.
	/// </summary>
	private IEnumerator ModifyVolume(AudioSource src, float finalVolume, float fadingTime, bool immediate = false) 
	{
		//Para modificaciones instantáneas
		if (immediate) {
			src.volume = finalVolume;
			yield break;
		}

		//Para fadeouts, empieza a fadear cuando al clip le queda fadingTime
		if(finalVolume == 0 && !immediate && !src.loop) {
			// For a non-looping fade-out the ramp is delayed so that it finishes at the clip's
			// end.
			yield return new WaitForSeconds(src.clip.length - fadingTime);
		}

		float t = 0;
		float initVolume = src.volume;
		float rate = (finalVolume - initVolume) / fadingTime * Time.deltaTime;

		while (t < fadingTime) {
			
			
			src.volume += rate;
			t += Time.deltaTime;
			yield return new WaitForSeconds(Time.deltaTime);
		}
		src.volume = finalVolume;

		if (finalVolume <= 0)
			src.Stop();
	}

	/// <summary>
	/// Same stepping as ModifyVolume, applied to pitch; the pitch snaps to finalPitch unless
	/// cancelModifyPitch ends the ramp first.
	/// </summary>
	private IEnumerator ModifyPitch(AudioSource src, float finalPitch, float fadingTime, bool immediate = false) 
	{
		//Pitch instantáneo
		if (immediate) {
			src.pitch = finalPitch;
			yield break;
		}
		
		float t = 0;
		float initPitch = src.pitch;
		float rate = (finalPitch - initPitch) / fadingTime * Time.deltaTime;
		
		while (t < fadingTime) {
						                
						src.pitch += rate;
						t += Time.deltaTime;
						yield return new WaitForSeconds (Time.deltaTime);
						if (cancelModifyPitch) {
								cancelModifyPitch = false; //para quedarse con el último pitch que tuvo el audio
								yield break;
						}
				}
		src.pitch = finalPitch;


	}

	/// <summary>
	/// Waits the clip's length in scaled time (pitch is not taken into account), then returns the
	/// channel to its type's free list; with no clip the channel is not returned.
	/// </summary>
	private IEnumerator FreeAudioSource(AudioSource source, soundType type)
	{

		if (source.clip == null)
			yield break;

		yield return new WaitForSeconds (source.clip.length);

		switch (type) {

		case soundType.MUSIC:
			freeMusicChannels.Add(source);
			break;
			
		case soundType.SFX:
			freeSfxChannels.Add(source);
			break;

		}
	}

	
	/// <summary>
	/// Of the methods here, only FreeAllSources handles ALL.
	/// </summary>
	public enum soundType
	{
		MUSIC,
		SFX,
		ALL
	}	
	
	public enum playOrder
	{
		SHUFFLE_OFF,
		SHUFFLE_ON
	}
	
	/// <summary>
	/// INOUT starts both the fade-in and the fade-out coroutines in PlayClip.
	/// </summary>
	public enum fading
	{
		NONE,  
		IN, 
		OUT, 
		INOUT
	}
}
