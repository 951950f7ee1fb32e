/*
 * Holds protobuf-net contracts for saved shop progress of balls and gym exercises, for popup
 * payloads, and the enums they use. Per-level records are wrapped in list classes so that a whole
 * collection is written as one message. Popup payloads pass through the abstract PopupMessage
 * base, whose ProtoInclude tags let the serializer restore the matching generic subtype.
 */
using ProtoBuf;
using System.Collections.Generic;
using System;

namespace SerializableData
{
  [ProtoContract]
  public class CurrentBallLevelList
  {
    [ProtoMember(1)]
    public List<CurrentBallLevel> myList;
  }
  [ProtoContract]
  public class ExerciseList
  {
    [ProtoMember(1)]
    public List<CurrentExerciseLevel> myList;
  }
  [ProtoContract]
  public class CurrentExerciseLevel
  {
    [ProtoMember(1)]
    public int myCurrentIndex = 0;
    [ProtoMember(2)]
    public bool myOnTimer = false;
    [ProtoMember(3)]
    public bool myReadyToBeRetrieved = false;
    /// <summary>
    /// The default is the NR_OF_STATES count marker, not a real state, so a record whose state was
    /// never set holds a value past the last real state.
    /// </summary>
    [ProtoMember(4)]
    public ShopLevelState myState = ShopLevelState.NR_OF_STATES;
  }

  [ProtoContract]
  public class CurrentBallLevel
  {
    [ProtoMember(1)]
    public int myCurrentIndex = 0;
    [ProtoMember(2)]
    public bool myOnTimer = false;
    [ProtoMember(3)]
    public bool myReadyToBeRetrieved = false;
    [ProtoMember(4)]
    public bool myIsLocked = true;
    [ProtoMember(5)]
    public ShopLevelState myState = ShopLevelState.NR_OF_STATES;
  }

  [ProtoContract]
  [ProtoInclude(1, typeof(PopupMessage<GymPopupMessage>))]
  [ProtoInclude(3, typeof(PopupMessage<BallPopupMessage>))]
  public abstract class PopupMessage
  {
    public abstract Type ItemType { get; }
    public abstract object ValueUntyped { get; set; }
    public static PopupMessage<T> Create<T>(T value)
    {
      return new PopupMessage<T> { Value = value };
    }
  }

  [ProtoContract]
  public sealed class PopupMessage<T> : PopupMessage
  {
    [ProtoMember(2)]
    public T Value;
    public override Type ItemType { get { return typeof(T); } }
    /// <summary>
    /// The setter casts, so assigning an object of any other type throws InvalidCastException.
    /// </summary>
    public override object ValueUntyped { get { return Value; } set { Value = (T)value; } }
  }

  [ProtoContract]
  public class GymPopupMessage
  {
    [ProtoMember(1)]
    public string myPlayMakerPath;
    [ProtoMember(2)]
    public GymExercises myExercise;
    [ProtoMember(3)]
    public string myLocation;
    [ProtoMember(4)]
    public string myItem;
  }

  [ProtoContract]
  public class BallPopupMessage
  {
    [ProtoMember(1)]
    public string myPlayMakerPath;
    [ProtoMember(2)]
    public BallBrands myBallBrand;
    [ProtoMember(3)]
    public int myBallIndex;
    [ProtoMember(4)]
    public string myLocation;
    [ProtoMember(5)]
    public string myItem;
  }

  /// <summary>
  /// The final member equals the brand count, 6.
  /// </summary>
  public enum BallBrands
  {
    APEX,
    AVIAN,
    CLASSICA,
    GAZELLE,
    OLYMP,
    NBA,
    NR_OF_BALL_BRANDS
  }

  public enum GymExercises
  {
    CONTROL,
    DEXTERITY,
    FOCUS,
    ENDURANCE,
    TRICKS,
    NR_OF_GYM_EXERCISES
  }

  public enum ShopLevelState
  {
    /// <summary>
    /// Starting at 1 makes the states run from 1 to 8 and NR_OF_STATES equal 9; zero names no
    /// state.
    /// </summary>
    LOCKEDFIX = 1,
    PURCHASE,
    WAITING,
    RETRIEVEABLE,
    EQUIPPABLE,
    EQUIPPED,
    PURCHASE_REAL_MONEY,
    LOCKED_SPINNER,
    NR_OF_STATES
  }
}
