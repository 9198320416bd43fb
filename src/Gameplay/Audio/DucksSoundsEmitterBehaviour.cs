using UnityEngine;

namespace Gameplay.Audio
{
    /// <summary>
    /// Rescales the random quack delay from the number of animals on screen, and only while the
    /// gameplay state is active.
    /// </summary>
    public class DucksSoundsEmitterBehaviour : RandomDelayPlaySoundBehaviour
    {
        //maps how many ducks are there on the screen to how many ducks do quack per second
        //y values are quacks per second per duck
        public AnimationCurve playsPerSecondPerDuck = AnimationCurve.Linear(0, 0, 30, 2 );
        public float randomnessMultiplier = 1.35f; //value to multiply calculated time to sample (delayFrom, delayTo)
        uint lastAnimalsOnScreen; //last number of ducks on the screen

        protected override void FixedUpdate()
        {
            if(GameUI.States.StateMachine.get.CurrentStateIs<GameUI.States.GameplayStateBehaviour>())
            {
                base.FixedUpdate();

                // Delays are recalculated only when the count changes, so a steady count keeps the
                // current timer running.
                if(lastAnimalsOnScreen != SessionInfo.animalsOnScreen)
                {
                    lastAnimalsOnScreen = SessionInfo.animalsOnScreen;

                    //find how many quacks should do a duck per second when we have lastAnimalsOnScreen at the screen
                    float quacksPerSecond = playsPerSecondPerDuck.Evaluate(lastAnimalsOnScreen);

                    if(quacksPerSecond > 0)
                    {
                        // With the default curve, 15 animals give 1 quack per second, so the delay
                        // falls between 1.0 and 1.35 s.
                        delayFrom = 1.0f / quacksPerSecond; //lower bound for random playback time
                        delayTo = delayFrom * randomnessMultiplier; //upper bound for random playback time
                    }

                    else
                    {
                        // With MaxValue the play check in the base class stays false, so nothing
                        // plays until the count changes.
                        delayFrom = delayTo = float.MaxValue; //no ducks on the scrren - none duck can quack
                    }

                    //recalculate random playback moment
                    RecalculateCurrentDelay();
                }
            }
        }
    }
}
