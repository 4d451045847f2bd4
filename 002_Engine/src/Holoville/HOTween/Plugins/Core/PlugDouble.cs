using System;
using UnityEngine;

namespace Holoville.HOTween.Plugins.Core
{
/// <summary>
/// Handles tween between two numeric values: used automatically when needed.
/// </summary>
public class PlugDouble : ABSTweenPlugin
{
    /// <summary>
    /// changeVal is the full distance from start to end, or the end value itself for a relative
    /// forward tween.
    /// </summary>
    double typedStartVal, typedEndVal, changeVal;

// ***********************************************************************
// CONSTRUCTOR
// ***********************************************************************
                                            #region CONSTRUCTOR
    
    /// <summary>
    /// Creates a new PlugDouble.
    /// </summary>
    /// <param name="p_endVal">End numeric value</param>
    public PlugDouble( double p_endVal ) : base(p_endVal, false) {}
    public PlugDouble( double p_endVal, EaseType p_easeType ) : base(p_endVal, p_easeType, false) {}
    public PlugDouble( double p_endVal, bool p_isRelative ) : base(p_endVal, p_isRelative) {}
    public PlugDouble( double p_endVal, EaseType p_easeType, bool p_isRelative ) : base(p_endVal, p_easeType, p_isRelative) {}
    public PlugDouble( double p_endVal, AnimationCurve p_easeAnimCurve, bool p_isRelative ) : base(p_endVal, p_easeAnimCurve, p_isRelative) {}

                                            #endregion

// ##################################################################################################
// ################################ PROTECTED METHODS ###############################################
// ##################################################################################################

                                            #region Protected Methods

                                            #region GetSpeedBasedDuration

    /// <summary>
    /// If implemented, calculates and returns the duration based on the given speed.
    /// </summary>
    /// <param name="p_speed">Speed to use</param>
    protected override float GetSpeedBasedDuration( float p_speed )
    {
        // Duration is distance over speed, made positive; a change of -10 at speed 5 lasts 2
        // seconds.
        float dur = (float)changeVal / p_speed;
        if ( dur < 0 ) dur = -dur;
        return dur;
    }

                                            #endregion

                                            #region SetChangeVal

    /// <summary>
    /// Sets the plugin's internal "changeVal" based on start and end values.
    /// </summary>
    protected override void SetChangeVal()
    {
        // A relative tween that is not a from-tween treats its end value as the offset to add.
        if ( isRelative && !tweenObj.isFrom ) changeVal = typedEndVal;
        else changeVal = typedEndVal - typedStartVal;
    }

                                            #endregion

                                            #region SetIncremental

    /// <summary>
    /// Sets the plugin's internal values to be incremental.
    /// </summary>
    /// <param name="p_diffIncr">Difference between this and last loop (loop-lastLoop)</param>
    protected override void SetIncremental( int p_diffIncr )
    {
        // Each looped cycle moves the start forward by a whole change; two loops from 0 with a
        // change of 5 start at 10.
        typedStartVal += changeVal * p_diffIncr;
    }

                                            #endregion

                                            #region Wrappers

                                            #region Startup - Rewind - Update

    #region startVal

    /// <summary>
    /// Type converted startVal.
    /// </summary>
    protected override object startVal
    {
        get { return _startVal; }
        set
        {
            // A relative from-tween begins at the end value plus the given offset.
            if ( tweenObj.isFrom && isRelative ) _startVal = typedStartVal = typedEndVal + Convert.ToDouble(value);
            else _startVal = typedStartVal = Convert.ToDouble(value);
        }
    }
    #endregion

    #region endVal

    /// <summary>
    /// Type converted endVal.
    /// </summary>
    protected override object endVal
    {
        get { return _endVal; }
        set
        {
            _endVal = typedEndVal = Convert.ToDouble(value);
        }
    }
    #endregion

    /// <summary>
    /// Updates the tweened value for the given elapsed time.
    /// </summary>
    protected override void DoUpdate( float p_totElapsed )
    {
        // The ease works in float, so large or very precise doubles lose precision while tweening.
        SetValue( (double) ease(p_totElapsed, (float)typedStartVal, (float)changeVal, _duration, tweenObj.easeOvershootOrAmplitude, tweenObj.easePeriod) );
    }

    #endregion

    #endregion

    #endregion

// ***********************************************************************
// INTERNAL - STATIC
// ***********************************************************************

                                                #region INTERNAL - STATIC
    internal static Type[] validPropTypes = new Type[1] { typeof(double) };

    /// <summary>
    /// A double or int end value is accepted, and only double properties can be tweened, as the
    /// plugin writes doubles.
    /// </summary>
    internal static Type[] validValueTypes = new Type[2] { typeof(double), typeof(int) };

    #endregion
}
}
