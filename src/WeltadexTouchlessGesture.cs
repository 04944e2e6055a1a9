/*
 * Tracks one Leap gesture across frames. Each update's swipe or circle snapshot is kept in
 * gestureParts, and its Leap positions are converted into board coordinates. The gesture becomes
 * complete when Leap reports it stopped, or when its swipe delta or circle progress stays the same
 * for completeAfterSameFrameData consecutive updates. create copies type before assigning gesture,
 * because the setter branches on type. Once set, complete is never cleared here.
 */
using System;
using Leap;
using UnityEngine;
using Boo.Lang;

public class WeltadexTouchlessGesture : ScriptableObject
{
		
		/// <summary>
		/// Snapshots pile up in arrival order. The gesture getter reads the last one.
		/// </summary>
		public UnityScript.Lang.Array gestureParts;
		public int id;
		public int frameId;
		public Gesture.GestureType type;
		public Gesture.GestureState state;
		public bool complete;
		public bool processed;
		
		/// <summary>
		/// With the default of 1, a single update that repeats the previous swipe delta or circle
		/// progress marks the gesture complete.
		/// </summary>
		public int completeAfterSameFrameData = 1;
		
		public Vector3 startPosition;
		public Vector3 endPosition;
		
		public Vector3 swipeDelta;
		public int sameSwipeDelta;
	
		public Vector3 centerPosition;
		public float radius;
		public float progress;
		public int sameProgress;
		
		public static WeltadexTouchlessGesture create(Gesture _gesture)
		{
	    	var newGesture = ((WeltadexTouchlessGesture)ScriptableObject.CreateInstance(typeof(WeltadexTouchlessGesture)));
	    	
	    	newGesture.gestureParts = new UnityScript.Lang.Array();
	    	
	    	newGesture.id = _gesture.Id;
	    	// The Leap frame id is a long and is cast down to int here and in the setter.
	    	newGesture.frameId = (int) _gesture.Frame.Id;
	    	
	    	newGesture.type = _gesture.Type;
	    	newGesture.state = _gesture.State;
	    	
	    	// Assigning through the setter records the first snapshot and computes positions, so
	    	// it must follow the type assignment.
	    	newGesture.gesture = _gesture;
	    
	    	return newGesture;
    	}
    	
		public virtual Gesture gesture
		{
    		get{
    			
    			Gesture ges = null;
    			// Before any swipe or circle snapshot has been stored, and for any other gesture
    			// type, this is null.
    			if(gestureParts.length > 0)
    			{
					ges = ((Gesture)gestureParts[gestureParts.length - 1]);
    			}
    			
				return ges;
    		}
    		
    		set{
    			    			
    			Vector normalizedPosition = null;
    			
    			if(type == Gesture.GestureType.TYPESWIPE)
    			{
	    			var _swipeGesture = new SwipeGesture(value);
	    			
	    			var _newSwipeDelta = (_swipeGesture.Position - _swipeGesture.StartPosition).ToUnityTranslated();
	    			
	    			// The start position is computed only while it is still Vector3.zero, so it is
	    			// effectively fixed on the first update. A start that maps exactly to the
	    			// board centre would be recomputed on later updates.
	    			if(startPosition == Vector3.zero)
	    			{
		    			normalizedPosition = WeltadexTouchlessActionBoard.interactionBox.NormalizePoint(_swipeGesture.StartPosition);
		    			
		    			startPosition = new Vector3(normalizedPosition.x * WeltadexTouchlessActionBoard.boardWidth*WeltadexTouchlessActionBoard.overScaleFactor - WeltadexTouchlessActionBoard.boardWidth/2,
	                                                  normalizedPosition.y * WeltadexTouchlessActionBoard.boardHeight*WeltadexTouchlessActionBoard.overScaleFactor - WeltadexTouchlessActionBoard.boardHeight/2,
	                                                  0);
		    			
	    			}
	    			
	    			normalizedPosition = WeltadexTouchlessActionBoard.interactionBox.NormalizePoint(_swipeGesture.Position);
	    			
	    			endPosition = new Vector3(normalizedPosition.x * WeltadexTouchlessActionBoard.boardWidth*WeltadexTouchlessActionBoard.overScaleFactor - WeltadexTouchlessActionBoard.boardWidth/2,
	                                                  normalizedPosition.y * WeltadexTouchlessActionBoard.boardHeight*WeltadexTouchlessActionBoard.overScaleFactor - WeltadexTouchlessActionBoard.boardHeight/2,
	                                                  0);
	                                                  
					// Unity's Vector3 == compares approximately, so tiny jitter still counts as an
					// unchanged delta.
					if(_newSwipeDelta == swipeDelta) {
		    			
		    			sameSwipeDelta ++;
		    			
		    		}
		    		else sameSwipeDelta = 0;
		    		
	    			if(sameSwipeDelta >= completeAfterSameFrameData)
	    			{
		    			complete = true;
		    		}
		    		
	    			swipeDelta = _newSwipeDelta;
	    			
	    			gestureParts.push(_swipeGesture);
	    		}
	    		
    			else if(type == Gesture.GestureType.TYPECIRCLE)
    			{
	    			var _circleGesture = new CircleGesture(value);
	    			
	    			var _newProgress = _circleGesture.Progress;
	    			
	    			// Radius is passed through in Leap units. Only the centre is converted to
	    			// board coordinates.
	    			radius = _circleGesture.Radius;
	    			
	    			normalizedPosition = WeltadexTouchlessActionBoard.interactionBox.NormalizePoint(_circleGesture.Center);
	    			
	    			centerPosition = new Vector3(normalizedPosition.x * WeltadexTouchlessActionBoard.boardWidth*WeltadexTouchlessActionBoard.overScaleFactor - WeltadexTouchlessActionBoard.boardWidth/2,
	                                                  normalizedPosition.y * WeltadexTouchlessActionBoard.boardHeight*WeltadexTouchlessActionBoard.overScaleFactor - WeltadexTouchlessActionBoard.boardHeight/2,
	                                                  0);
	                                                  
	                if(_newProgress == progress) {
		    			
		    			sameProgress ++;
		    		}
		    		else sameProgress = 0;
		    		
		    		if(sameProgress >= completeAfterSameFrameData)
	    			{
		    			complete = true;
		    		}
		    		
	    			progress = _newProgress;
	                                                  
	    			gestureParts.push(_circleGesture);
	    			
    			}
    			
    			frameId = (int) value.Frame.Id;
    			state = value.State;
    			
    			// A stop state from Leap completes the gesture whatever the repeat counters say.
    			if(state == Gesture.GestureState.STATESTOP)
    			{
    				complete = true;
    			}
                                     
    		}
    	}
}
