/*
 * Converts the saved-state types to and from protocol-buffer bytes, using hand-written routines
 * for each type that plug into protobuf-net's TypeModel. GetKeyImpl maps a runtime type to an
 * index into knownTypes, and Serialize and Deserialize switch on that index to reach the matching
 * private Write or Read overload. Writers emit a field only when its value differs from the
 * default. Nested objects and list elements are wrapped as length-delimited sub-items that recurse
 * into the element type's own Write and Read. Readers loop over field headers, create the target
 * object lazily on the first field, and skip fields they do not know. Enums travel as fixed wire
 * numbers, and any value outside each mapping throws instead of being stored.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

/// <summary>
/// Every serializer routine is static, so the model holds no state and one instance can be shared;
/// it only supplies the key lookup and the dispatch that protobuf-net calls back into.
/// </summary>
public sealed class DataSerializer : TypeModel {
	public DataSerializer() {
	}
	/// <summary>
	/// The index of each type in this array is its key, and Serialize and Deserialize switch on the
	/// same numbers. Inserting or reordering entries here shifts every key, so both switches and
	/// GetKeyImpl must be changed to match.
	/// </summary>
	private static readonly System.Type[] knownTypes = new System.Type[] { typeof(global::SerializableData.PopupMessage<global::SerializableData.BallPopupMessage>), typeof(global::SerializableData.PopupMessage<global::SerializableData.GymPopupMessage>), typeof(global::SerializableData.CurrentExerciseLevel), typeof(global::SerializableData.CurrentBallLevel), typeof(global::SerializableData.ExerciseList), typeof(global::SerializableData.PopupMessage), typeof(global::SerializableData.CurrentBallLevelList), typeof(global::SerializableData.ShopLevelState), typeof(global::SerializableData.GymPopupMessage), typeof(global::SerializableData.BallPopupMessage), typeof(global::SerializableData.GymExercises), typeof(global::SerializableData.BallBrands) };
	/// <summary>
	/// Writes a CurrentExerciseLevel as up to four fields; a level whose members are all at their
	/// defaults produces no bytes at all.
	/// </summary>
	private static void Write(SerializableData.CurrentExerciseLevel obj, ProtoWriter dest) {
		// Only the exact type is accepted; a subclass instance throws here instead of being
		// written without its extra members.
		if ((object)obj.GetType() != (object)typeof(SerializableData.CurrentExerciseLevel)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(SerializableData.CurrentExerciseLevel), obj.GetType());
		
		// Zero is omitted, so on reading, a missing field 1 leaves myCurrentIndex as it already
		// is, which is zero on a fresh object.
		int currentIndex = obj.myCurrentIndex;
		if (currentIndex != 0) {
			// Field 1 uses the Variant wire type, so small indexes take one byte after the tag;
			// for example, index 5 becomes tag (1 << 3) | 0 = 8 followed by the byte 5.
			ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
			ProtoWriter.WriteInt32(currentIndex, dest);
		}
		// Booleans are written only when true, so false never appears on the wire and reading into
		// an existing instance leaves such a member as it was.
		bool onTimer = obj.myOnTimer;
		if (onTimer) {
			ProtoWriter.WriteFieldHeader(2, WireType.Variant, dest);
			ProtoWriter.WriteBoolean(onTimer, dest);
		}
		bool readyToBeRetrieved = obj.myReadyToBeRetrieved;
		if (readyToBeRetrieved) {
			ProtoWriter.WriteFieldHeader(3, WireType.Variant, dest);
			ProtoWriter.WriteBoolean(readyToBeRetrieved, dest);
		}
		// ShopLevelState.Null is treated as the default and left out; every other member is sent
		// as a fixed wire number from 1 to 9 taken from the table below, not from the enum's own
		// values.
		SerializableData.ShopLevelState state = obj.myState;
		if (state != SerializableData.ShopLevelState.Null) {
			ProtoWriter.WriteFieldHeader(4, WireType.Variant, dest);
			// For example, Owned is written as field 4 with varint 2, and Read maps 2 back to
			// Owned, so this table and the one in Read must change together.
			switch (state) {
				case SerializableData.ShopLevelState.SelectedForPurchase:
					ProtoWriter.WriteInt32(1, dest);
					break;
				case SerializableData.ShopLevelState.Owned:
					ProtoWriter.WriteInt32(2, dest);
					break;
				case SerializableData.ShopLevelState.NotOwned:
					ProtoWriter.WriteInt32(3, dest);
					break;
				case SerializableData.ShopLevelState.Disabled:
					ProtoWriter.WriteInt32(4, dest);
					break;
				case SerializableData.ShopLevelState.Standing1:
					ProtoWriter.WriteInt32(5, dest);
					break;
				case SerializableData.ShopLevelState.Standing2:
					ProtoWriter.WriteInt32(6, dest);
					break;
				case SerializableData.ShopLevelState.Standing3:
					ProtoWriter.WriteInt32(7, dest);
					break;
				case SerializableData.ShopLevelState.Dumbbell:
					ProtoWriter.WriteInt32(8, dest);
					break;
				case SerializableData.ShopLevelState.LayingBack:
					ProtoWriter.WriteInt32(9, dest);
					break;
				// A value not named in the table, such as an integer cast to the enum, throws
				// instead of writing something Read could not map back.
				default:
					ProtoWriter.ThrowEnumException(dest, state);
					break;
			}
		}
	}
	/// <summary>
	/// Reads fields until the end of the current message or sub-item; obj may be an existing
	/// instance to merge into, or null, in which case a new one is created.
	/// </summary>
	private static SerializableData.CurrentExerciseLevel Read(SerializableData.CurrentExerciseLevel obj, ProtoReader source) {
		
		int field;
		// ReadFieldHeader returns zero at the end of the enclosing message, which ends the loop.
		// Field numbers can arrive in any order, and a repeated field overwrites the earlier
		// value.
		while ((field = source.ReadFieldHeader()) > 0) {
			switch (field)
			{
			default:
				// The object is created on the first field, whatever its number, and NoteObject
				// registers it with the reader before its contents are read. Unknown fields are
				// then skipped, so data with extra fields still loads.
				if (obj == null) {obj = new global::SerializableData.CurrentExerciseLevel(); ProtoReader.NoteObject(obj, source);}
				source.SkipField();
				break;
			case 1:
				if (obj == null) {obj = new global::SerializableData.CurrentExerciseLevel(); ProtoReader.NoteObject(obj, source);}
				obj.myCurrentIndex = source.ReadInt32();
				break;
			case 2:
				if (obj == null) {obj = new global::SerializableData.CurrentExerciseLevel(); ProtoReader.NoteObject(obj, source);}
				obj.myOnTimer = source.ReadBoolean();
				break;
			case 3:
				if (obj == null) {obj = new global::SerializableData.CurrentExerciseLevel(); ProtoReader.NoteObject(obj, source);}
				obj.myReadyToBeRetrieved = source.ReadBoolean();
				break;
			case 4:
				if (obj == null) {obj = new global::SerializableData.CurrentExerciseLevel(); ProtoReader.NoteObject(obj, source);}
				// Wire 0 and anything above 9 fall to the default branch and throw; Write never
				// produces 0 because Null is omitted.
				int wireValue = source.ReadInt32();
				switch (wireValue) {
					case 1:
						obj.myState = SerializableData.ShopLevelState.SelectedForPurchase;
						break;
					case 2:
						obj.myState = SerializableData.ShopLevelState.Owned;
						break;
					case 3:
						obj.myState = SerializableData.ShopLevelState.NotOwned;
						break;
					case 4:
						obj.myState = SerializableData.ShopLevelState.Disabled;
						break;
					case 5:
						obj.myState = SerializableData.ShopLevelState.Standing1;
						break;
					case 6:
						obj.myState = SerializableData.ShopLevelState.Standing2;
						break;
					case 7:
						obj.myState = SerializableData.ShopLevelState.Standing3;
						break;
					case 8:
						obj.myState = SerializableData.ShopLevelState.Dumbbell;
						break;
					case 9:
						obj.myState = SerializableData.ShopLevelState.LayingBack;
						break;
					default:
						// The enum type and the bad number go into the exception, and myState is
						// not assigned.
						source.ThrowEnumException(typeof(global::SerializableData.ShopLevelState), wireValue);
						break;
				}
				break;
			}
		}
		// An empty message still yields a fresh CurrentExerciseLevel, so this method never returns
		// null.
		if (obj == null) {obj = new global::SerializableData.CurrentExerciseLevel(); ProtoReader.NoteObject(obj, source);}
		return obj;
	}
	/// <summary>
	/// Same layout as the exercise level, but myIsLocked is inserted as field 4, which pushes the
	/// state to field 5, and the lock key is added as field 6. Because the field numbers differ,
	/// the two types' bytes are not interchangeable.
	/// </summary>
	private static void Write(SerializableData.CurrentBallLevel obj, ProtoWriter dest) {
		if ((object)obj.GetType() != (object)typeof(SerializableData.CurrentBallLevel)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(SerializableData.CurrentBallLevel), obj.GetType());
		
		int currentIndex = obj.myCurrentIndex;
		if (currentIndex != 0) {
			ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
			ProtoWriter.WriteInt32(currentIndex, dest);
		}
		bool onTimer = obj.myOnTimer;
		if (onTimer) {
			ProtoWriter.WriteFieldHeader(2, WireType.Variant, dest);
			ProtoWriter.WriteBoolean(onTimer, dest);
		}
		bool readyToBeRetrieved = obj.myReadyToBeRetrieved;
		if (readyToBeRetrieved) {
			ProtoWriter.WriteFieldHeader(3, WireType.Variant, dest);
			ProtoWriter.WriteBoolean(readyToBeRetrieved, dest);
		}
		// myIsLocked follows the same rule as the other booleans: only true is written.
		bool isLocked = obj.myIsLocked;
		if (isLocked) {
			ProtoWriter.WriteFieldHeader(4, WireType.Variant, dest);
			ProtoWriter.WriteBoolean(isLocked, dest);
		}
		SerializableData.ShopLevelState state = obj.myState;
		if (state != SerializableData.ShopLevelState.Null) {
			ProtoWriter.WriteFieldHeader(5, WireType.Variant, dest);
			switch (state) {
				case SerializableData.ShopLevelState.SelectedForPurchase:
					ProtoWriter.WriteInt32(1, dest);
					break;
				case SerializableData.ShopLevelState.Owned:
					ProtoWriter.WriteInt32(2, dest);
					break;
				case SerializableData.ShopLevelState.NotOwned:
					ProtoWriter.WriteInt32(3, dest);
					break;
				case SerializableData.ShopLevelState.Disabled:
					ProtoWriter.WriteInt32(4, dest);
					break;
				case SerializableData.ShopLevelState.Standing1:
					ProtoWriter.WriteInt32(5, dest);
					break;
				case SerializableData.ShopLevelState.Standing2:
					ProtoWriter.WriteInt32(6, dest);
					break;
				case SerializableData.ShopLevelState.Standing3:
					ProtoWriter.WriteInt32(7, dest);
					break;
				case SerializableData.ShopLevelState.Dumbbell:
					ProtoWriter.WriteInt32(8, dest);
					break;
				case SerializableData.ShopLevelState.LayingBack:
					ProtoWriter.WriteInt32(9, dest);
					break;
				default:
					ProtoWriter.ThrowEnumException(dest, state);
					break;
			}
		}
		// A null key is omitted; an empty string is still written as a zero-length field.
		string lockKey = obj.myLockKey;
		if (lockKey != null) {
			ProtoWriter.WriteFieldHeader(6, WireType.String, dest);
			ProtoWriter.WriteString(lockKey, dest);
		}
	}
	/// <summary>
	/// Mirrors Write for CurrentBallLevel with fields 1 to 6. It creates the object on the first
	/// field and throws on state numbers outside 1 to 9.
	/// </summary>
	private static SerializableData.CurrentBallLevel Read(SerializableData.CurrentBallLevel obj, ProtoReader source) {
		
		int field;
		while ((field = source.ReadFieldHeader()) > 0) {
			switch (field)
			{
			default:
				if (obj == null) {obj = new global::SerializableData.CurrentBallLevel(); ProtoReader.NoteObject(obj, source);}
				source.SkipField();
				break;
			case 1:
				if (obj == null) {obj = new global::SerializableData.CurrentBallLevel(); ProtoReader.NoteObject(obj, source);}
				obj.myCurrentIndex = source.ReadInt32();
				break;
			case 2:
				if (obj == null) {obj = new global::SerializableData.CurrentBallLevel(); ProtoReader.NoteObject(obj, source);}
				obj.myOnTimer = source.ReadBoolean();
				break;
			case 3:
				if (obj == null) {obj = new global::SerializableData.CurrentBallLevel(); ProtoReader.NoteObject(obj, source);}
				obj.myReadyToBeRetrieved = source.ReadBoolean();
				break;
			case 4:
				if (obj == null) {obj = new global::SerializableData.CurrentBallLevel(); ProtoReader.NoteObject(obj, source);}
				obj.myIsLocked = source.ReadBoolean();
				break;
			case 5:
				if (obj == null) {obj = new global::SerializableData.CurrentBallLevel(); ProtoReader.NoteObject(obj, source);}
				int wireValue = source.ReadInt32();
				switch (wireValue) {
					case 1:
						obj.myState = SerializableData.ShopLevelState.SelectedForPurchase;
						break;
					case 2:
						obj.myState = SerializableData.ShopLevelState.Owned;
						break;
					case 3:
						obj.myState = SerializableData.ShopLevelState.NotOwned;
						break;
					case 4:
						obj.myState = SerializableData.ShopLevelState.Disabled;
						break;
					case 5:
						obj.myState = SerializableData.ShopLevelState.Standing1;
						break;
					case 6:
						obj.myState = SerializableData.ShopLevelState.Standing2;
						break;
					case 7:
						obj.myState = SerializableData.ShopLevelState.Standing3;
						break;
					case 8:
						obj.myState = SerializableData.ShopLevelState.Dumbbell;
						break;
					case 9:
						obj.myState = SerializableData.ShopLevelState.LayingBack;
						break;
					default:
						source.ThrowEnumException(typeof(global::SerializableData.ShopLevelState), wireValue);
						break;
				}
				break;
			case 6:
				if (obj == null) {obj = new global::SerializableData.CurrentBallLevel(); ProtoReader.NoteObject(obj, source);}
				string lockKey = source.ReadString();
				// Only non-null text replaces the stored key, so an absent field 6 keeps whatever
				// the passed-in instance already held.
				if (lockKey != null) obj.myLockKey = lockKey;
				break;
			}
		}
		// As with the exercise level, an empty sub-item returns a new default CurrentBallLevel.
		if (obj == null) {obj = new global::SerializableData.CurrentBallLevel(); ProtoReader.NoteObject(obj, source);}
		return obj;
	}
	/// <summary>
	/// Writes each element as its own field 1 entry, a repeated field that is not packed. A null
	/// list and an empty list both write nothing, so they read back the same way.
	/// </summary>
	private static void Write(SerializableData.ExerciseList obj, ProtoWriter dest) {
		if ((object)obj.GetType() != (object)typeof(SerializableData.ExerciseList)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(SerializableData.ExerciseList), obj.GetType());
		
		List<global::SerializableData.CurrentExerciseLevel> list = obj.myList;
		if (list != null) {
			foreach (var item in list) {
				ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
				// StartSubItem reserves a length prefix that EndSubItem fills in after the
				// element's fields are written. The element is passed so the writer can track it
				// while nested.
				SubItemToken token = ProtoWriter.StartSubItem(item, dest);
				Write(item, dest);
				ProtoWriter.EndSubItem(token, dest);
			}
		}
	}
	/// <summary>
	/// Reads an ExerciseList whose field 1 entries are appended one by one to myList.
	/// </summary>
	private static SerializableData.ExerciseList Read(SerializableData.ExerciseList obj, ProtoReader source) {
		
		int field;
		while ((field = source.ReadFieldHeader()) > 0) {
			switch (field)
			{
			default:
				if (obj == null) {obj = new global::SerializableData.ExerciseList(); ProtoReader.NoteObject(obj, source);}
				source.SkipField();
				break;
			case 1:
				if (obj == null) {obj = new global::SerializableData.ExerciseList(); ProtoReader.NoteObject(obj, source);}
				// originalList keeps the original reference so that the member is assigned only when a
				// new list had to be created; an existing list is appended to, not cleared.
				List<global::SerializableData.CurrentExerciseLevel> levels = obj.myList, originalList = levels;
				if (levels == null) levels = new List<global::SerializableData.CurrentExerciseLevel>();
				// Remembering the field number lets the loop below pull in further field 1 entries
				// directly, without going back to the outer switch.
				int fieldNumber = source.FieldNumber;

				// Each element is read with a null target, so a fresh CurrentExerciseLevel is made
				// for every entry; for example, three consecutive field 1 entries give three Add
				// calls in one pass.
				do {
					SubItemToken token = ProtoReader.StartSubItem(source);
					levels.Add(Read((global::SerializableData.CurrentExerciseLevel) null, source));
					ProtoReader.EndSubItem(token, source);
				} while (source.TryReadFieldHeader(fieldNumber));
				if (originalList != levels) obj.myList = levels;
				break;
			}
		}
		if (obj == null) {obj = new global::SerializableData.ExerciseList(); ProtoReader.NoteObject(obj, source);}
		// An empty message still returns a new ExerciseList, with myList left as the constructor
		// set it.
		return obj;
	}
	/// <summary>
	/// Writes the popup base by putting the concrete subtype inside a wrapper field: field 1 for
	/// the gym popup and field 3 for the ball popup.
	/// </summary>
	private static void Write(SerializableData.PopupMessage obj, ProtoWriter dest) {
		SerializableData.PopupMessage<global::SerializableData.GymPopupMessage> gymPopup = obj as SerializableData.PopupMessage<global::SerializableData.GymPopupMessage>;
		if (gymPopup != null) {
			ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
			// The wrapper sub-item is given no object, so only the inner Value sub-item passes an
			// object to the writer. The subtype writer then places its Value in field 2 of this
			// sub-item, giving two levels of nesting before the message's own fields.
			SubItemToken token = ProtoWriter.StartSubItem(null, dest);
			Write(gymPopup, dest);
			ProtoWriter.EndSubItem(token, dest);
		}
		else {
			
			SerializableData.PopupMessage<global::SerializableData.BallPopupMessage> ballPopup = obj as SerializableData.PopupMessage<global::SerializableData.BallPopupMessage>;
			if (ballPopup != null) {
				// The tag here is (3 << 3) | 2 = 26, against (1 << 3) | 2 = 10 for the gym branch,
				// which is how Read tells the two apart.
				ProtoWriter.WriteFieldHeader(3, WireType.String, dest);
				SubItemToken token = ProtoWriter.StartSubItem(null, dest);
				Write(ballPopup, dest);
				ProtoWriter.EndSubItem(token, dest);
			}
			else
			{
				// Reached only when obj is neither generic subtype: a plain PopupMessage passes
				// this check and writes no fields at all, while any other subclass throws.
				if ((object)obj.GetType() != (object)typeof(SerializableData.PopupMessage)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(SerializableData.PopupMessage), obj.GetType());
				
			}
		}
	}
	/// <summary>
	/// Rebuilds a popup from its wrapper field: field 1 yields a PopupMessage of GymPopupMessage
	/// and field 3 one of BallPopupMessage. The returned reference may be a different object from
	/// the one passed in.
	/// </summary>
	private static SerializableData.PopupMessage Read(SerializableData.PopupMessage obj, ProtoReader source) {
		
		int field;
		while ((field = source.ReadFieldHeader()) > 0) {
			switch (field)
			{
			default:
				// The base type is never instantiated here: if no target was passed in and an
				// unrecognised field arrives before any wrapper field, this throws.
				if (obj == null) {
					TypeModel.ThrowCannotCreateInstance(typeof(global::SerializableData.PopupMessage));
					obj = null;
				}
				source.SkipField();
				break;
			case 1:
				// If the caller passed an object of another popup type, a new gym popup is created
				// and ProtoReader.Merge carries obj's data over into it, so the result has the
				// type the stream calls for.
				if (obj != null && !(obj is SerializableData.PopupMessage<global::SerializableData.GymPopupMessage>)) {
					var replacement = new global::SerializableData.PopupMessage<global::SerializableData.GymPopupMessage>();
					ProtoReader.NoteObject(replacement, source);
					obj = (global::SerializableData.PopupMessage) ProtoReader.Merge(source, obj, replacement);
				}
				// When obj is null this cast yields null and the subtype Read creates the
				// instance; otherwise obj is already a gym popup and is read into in place.
				SerializableData.PopupMessage<global::SerializableData.GymPopupMessage> gymTarget = (SerializableData.PopupMessage<global::SerializableData.GymPopupMessage>) obj;
				SubItemToken gymToken = ProtoReader.StartSubItem(source);
				SerializableData.PopupMessage<global::SerializableData.GymPopupMessage> gymPopup = Read(gymTarget, source);
				ProtoReader.EndSubItem(gymToken, source);
				// The result replaces obj, so later fields in the loop, including a second wrapper
				// field, act on this instance.
				obj = gymPopup;
				break;
			case 3:
				// Ball-popup counterpart of the branch above: an object of another popup type is
				// merged into a new ball popup before reading.
				if (obj != null && !(obj is SerializableData.PopupMessage<global::SerializableData.BallPopupMessage>)) {
					var replacement = new global::SerializableData.PopupMessage<global::SerializableData.BallPopupMessage>();
					ProtoReader.NoteObject(replacement, source);
					obj = (global::SerializableData.PopupMessage) ProtoReader.Merge(source, obj, replacement);
				}
				SerializableData.PopupMessage<global::SerializableData.BallPopupMessage> ballTarget = (SerializableData.PopupMessage<global::SerializableData.BallPopupMessage>) obj;
				SubItemToken ballToken = ProtoReader.StartSubItem(source);
				SerializableData.PopupMessage<global::SerializableData.BallPopupMessage> ballPopup = Read(ballTarget, source);
				ProtoReader.EndSubItem(ballToken, source);
				obj = ballPopup;
				break;
			}
		}
		// A stream with no wrapper field and no target object cannot produce an instance, so it
		// throws.
		if (obj == null) {
			TypeModel.ThrowCannotCreateInstance(typeof(global::SerializableData.PopupMessage));
			obj = null;
		}
		return obj;
	}
	/// <summary>
	/// Writes a ball popup as a single field 2 holding the BallPopupMessage; a null Value leaves
	/// the wrapper empty.
	/// </summary>
	private static void Write(SerializableData.PopupMessage<global::SerializableData.BallPopupMessage> obj, ProtoWriter dest) {
		if ((object)obj.GetType() != (object)typeof(SerializableData.PopupMessage<global::SerializableData.BallPopupMessage>)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(SerializableData.PopupMessage<global::SerializableData.BallPopupMessage>), obj.GetType());
		
		global::SerializableData.BallPopupMessage value = obj.Value;
		if (value != null) {
			ProtoWriter.WriteFieldHeader(2, WireType.String, dest);
			SubItemToken token = ProtoWriter.StartSubItem(value, dest);
			Write(value, dest);
			ProtoWriter.EndSubItem(token, dest);
		}
	}
	/// <summary>
	/// Reads field 2 into the existing Value when there is one, so a nested ball message is merged
	/// into rather than replaced.
	/// </summary>
	private static SerializableData.PopupMessage<global::SerializableData.BallPopupMessage> Read(SerializableData.PopupMessage<global::SerializableData.BallPopupMessage> obj, ProtoReader source) {
		
		int field;
		while ((field = source.ReadFieldHeader()) > 0) {
			switch (field)
			{
			default:
				if (obj == null) {obj = new global::SerializableData.PopupMessage<global::SerializableData.BallPopupMessage>(); ProtoReader.NoteObject(obj, source);}
				source.SkipField();
				break;
			case 2:
				if (obj == null) {obj = new global::SerializableData.PopupMessage<global::SerializableData.BallPopupMessage>(); ProtoReader.NoteObject(obj, source);}
				// The current Value is passed down; the nested Read returns it after filling its
				// fields, or returns a new BallPopupMessage if it was null.
				SubItemToken token = ProtoReader.StartSubItem(source);
				global::SerializableData.BallPopupMessage value = Read(obj.Value, source);
				ProtoReader.EndSubItem(token, source);
				if (value != null) obj.Value = value;
				break;
			}
		}
		// An empty wrapper returns a new instance whose Value this reader leaves untouched.
		if (obj == null) {obj = new global::SerializableData.PopupMessage<global::SerializableData.BallPopupMessage>(); ProtoReader.NoteObject(obj, source);}
		return obj;
	}
	/// <summary>
	/// Same wrapper shape as the ball popup, with the GymPopupMessage carried in field 2.
	/// </summary>
	private static void Write(SerializableData.PopupMessage<global::SerializableData.GymPopupMessage> obj, ProtoWriter dest) {
		if ((object)obj.GetType() != (object)typeof(SerializableData.PopupMessage<global::SerializableData.GymPopupMessage>)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(SerializableData.PopupMessage<global::SerializableData.GymPopupMessage>), obj.GetType());
		
		global::SerializableData.GymPopupMessage value = obj.Value;
		if (value != null) {
			ProtoWriter.WriteFieldHeader(2, WireType.String, dest);
			SubItemToken token = ProtoWriter.StartSubItem(value, dest);
			Write(value, dest);
			ProtoWriter.EndSubItem(token, dest);
		}
	}
	/// <summary>
	/// Reads field 2 into the existing gym Value or a new one and skips any other field; an empty
	/// sub-item returns a fresh wrapper.
	/// </summary>
	private static SerializableData.PopupMessage<global::SerializableData.GymPopupMessage> Read(SerializableData.PopupMessage<global::SerializableData.GymPopupMessage> obj, ProtoReader source) {
		
		int field;
		while ((field = source.ReadFieldHeader()) > 0) {
			switch (field)
			{
			default:
				if (obj == null) {obj = new global::SerializableData.PopupMessage<global::SerializableData.GymPopupMessage>(); ProtoReader.NoteObject(obj, source);}
				source.SkipField();
				break;
			case 2:
				if (obj == null) {obj = new global::SerializableData.PopupMessage<global::SerializableData.GymPopupMessage>(); ProtoReader.NoteObject(obj, source);}
				SubItemToken token = ProtoReader.StartSubItem(source);
				global::SerializableData.GymPopupMessage value = Read(obj.Value, source);
				ProtoReader.EndSubItem(token, source);
				if (value != null) obj.Value = value;
				break;
			}
		}
		if (obj == null) {obj = new global::SerializableData.PopupMessage<global::SerializableData.GymPopupMessage>(); ProtoReader.NoteObject(obj, source);}
		return obj;
	}
	/// <summary>
	/// Writes myList with each CurrentBallLevel as a length-delimited field 1 entry, in list order.
	/// </summary>
	private static void Write(SerializableData.CurrentBallLevelList obj, ProtoWriter dest) {
		if ((object)obj.GetType() != (object)typeof(SerializableData.CurrentBallLevelList)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(SerializableData.CurrentBallLevelList), obj.GetType());
		
		List<global::SerializableData.CurrentBallLevel> list = obj.myList;
		if (list != null) {
			foreach (var item in list) {
				ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
				SubItemToken token = ProtoWriter.StartSubItem(item, dest);
				Write(item, dest);
				ProtoWriter.EndSubItem(token, dest);
			}
		}
	}
	/// <summary>
	/// Same appending list reader as for ExerciseList, but for CurrentBallLevel; the list order
	/// follows the order of entries in the stream.
	/// </summary>
	private static SerializableData.CurrentBallLevelList Read(SerializableData.CurrentBallLevelList obj, ProtoReader source) {
		
		int field;
		while ((field = source.ReadFieldHeader()) > 0) {
			switch (field)
			{
			default:
				if (obj == null) {obj = new global::SerializableData.CurrentBallLevelList(); ProtoReader.NoteObject(obj, source);}
				source.SkipField();
				break;
			case 1:
				if (obj == null) {obj = new global::SerializableData.CurrentBallLevelList(); ProtoReader.NoteObject(obj, source);}
				List<global::SerializableData.CurrentBallLevel> levels = obj.myList, originalList = levels;
				if (levels == null) levels = new List<global::SerializableData.CurrentBallLevel>();
				int fieldNumber = source.FieldNumber;

				do {
					SubItemToken token = ProtoReader.StartSubItem(source);
					levels.Add(Read((global::SerializableData.CurrentBallLevel) null, source));
					ProtoReader.EndSubItem(token, source);
				} while (source.TryReadFieldHeader(fieldNumber));
				if (originalList != levels) obj.myList = levels;
				break;
			}
		}
		if (obj == null) {obj = new global::SerializableData.CurrentBallLevelList(); ProtoReader.NoteObject(obj, source);}
		return obj;
	}
	/// <summary>
	/// Writes a standalone ShopLevelState as field 1. Unlike the member fields above, every named
	/// member is written without a default check, and Null throws because it has no entry in this
	/// table.
	/// </summary>
	private static void Write(SerializableData.ShopLevelState obj, ProtoWriter dest) {
		ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
		switch (obj) {
			case SerializableData.ShopLevelState.SelectedForPurchase:
				ProtoWriter.WriteInt32(1, dest);
				break;
			case SerializableData.ShopLevelState.Owned:
				ProtoWriter.WriteInt32(2, dest);
				break;
			case SerializableData.ShopLevelState.NotOwned:
				ProtoWriter.WriteInt32(3, dest);
				break;
			case SerializableData.ShopLevelState.Disabled:
				ProtoWriter.WriteInt32(4, dest);
				break;
			case SerializableData.ShopLevelState.Standing1:
				ProtoWriter.WriteInt32(5, dest);
				break;
			case SerializableData.ShopLevelState.Standing2:
				ProtoWriter.WriteInt32(6, dest);
				break;
			case SerializableData.ShopLevelState.Standing3:
				ProtoWriter.WriteInt32(7, dest);
				break;
			case SerializableData.ShopLevelState.Dumbbell:
				ProtoWriter.WriteInt32(8, dest);
				break;
			case SerializableData.ShopLevelState.LayingBack:
				ProtoWriter.WriteInt32(9, dest);
				break;
			default:
				ProtoWriter.ThrowEnumException(dest, obj);
				break;
		}
	}
	/// <summary>
	/// Reads the varint directly, with no header, and maps wire numbers 1 to 9 to members. The
	/// passed-in obj does not affect a valid result, and 0 or any other number throws.
	/// </summary>
	private static SerializableData.ShopLevelState Read(SerializableData.ShopLevelState obj, ProtoReader source) {
		
		int wireValue = source.ReadInt32();
		switch (wireValue) {
			case 1:
				return SerializableData.ShopLevelState.SelectedForPurchase;
			case 2:
				return SerializableData.ShopLevelState.Owned;
			case 3:
				return SerializableData.ShopLevelState.NotOwned;
			case 4:
				return SerializableData.ShopLevelState.Disabled;
			case 5:
				return SerializableData.ShopLevelState.Standing1;
			case 6:
				return SerializableData.ShopLevelState.Standing2;
			case 7:
				return SerializableData.ShopLevelState.Standing3;
			case 8:
				return SerializableData.ShopLevelState.Dumbbell;
			case 9:
				return SerializableData.ShopLevelState.LayingBack;
			default:
				source.ThrowEnumException(typeof(global::SerializableData.ShopLevelState), wireValue);
				break;
		}
		return obj;
	}
	/// <summary>
	/// Writes a GymPopupMessage as up to four fields: path text, exercise, location and item,
	/// leaving out nulls and NoExercise.
	/// </summary>
	private static void Write(SerializableData.GymPopupMessage obj, ProtoWriter dest) {
		if ((object)obj.GetType() != (object)typeof(SerializableData.GymPopupMessage)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(SerializableData.GymPopupMessage), obj.GetType());
		
		string playMakerPath = obj.myPlayMakerPath;
		if (playMakerPath != null) {
			ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
			ProtoWriter.WriteString(playMakerPath, dest);
		}
		SerializableData.GymExercises exercise = obj.myExercise;
		// NoExercise is the omitted default; the other members go out as wire numbers 1 to 5. For
		// example, ChestPress is written as varint 3.
		if (exercise != SerializableData.GymExercises.NoExercise) {
			ProtoWriter.WriteFieldHeader(2, WireType.Variant, dest);
			switch (exercise) {
				case SerializableData.GymExercises.NoExercise:
					ProtoWriter.WriteInt32(0, dest);
					break;
				case SerializableData.GymExercises.SquatPull:
					ProtoWriter.WriteInt32(1, dest);
					break;
				case SerializableData.GymExercises.DumbbellRow:
					ProtoWriter.WriteInt32(2, dest);
					break;
				case SerializableData.GymExercises.ChestPress:
					ProtoWriter.WriteInt32(3, dest);
					break;
				case SerializableData.GymExercises.OverheadPress:
					ProtoWriter.WriteInt32(4, dest);
					break;
				case SerializableData.GymExercises.LayingBack:
					ProtoWriter.WriteInt32(5, dest);
					break;
				default:
					ProtoWriter.ThrowEnumException(dest, exercise);
					break;
			}
		}
		// The location and item strings follow as fields 3 and 4, each only when non-null.
		string location = obj.myLocation;
		if (location != null) {
			ProtoWriter.WriteFieldHeader(3, WireType.String, dest);
			ProtoWriter.WriteString(location, dest);
		}
		string item = obj.myItem;
		if (item != null) {
			ProtoWriter.WriteFieldHeader(4, WireType.String, dest);
			ProtoWriter.WriteString(item, dest);
		}
	}
	/// <summary>
	/// Reads gym popup fields 1 to 4, keeping the existing text when a string field is absent.
	/// </summary>
	private static SerializableData.GymPopupMessage Read(SerializableData.GymPopupMessage obj, ProtoReader source) {
		
		int field;
		while ((field = source.ReadFieldHeader()) > 0) {
			switch (field)
			{
			default:
				if (obj == null) {obj = new global::SerializableData.GymPopupMessage(); ProtoReader.NoteObject(obj, source);}
				source.SkipField();
				break;
			case 1:
				if (obj == null) {obj = new global::SerializableData.GymPopupMessage(); ProtoReader.NoteObject(obj, source);}
				string playMakerPath = source.ReadString();
				if (playMakerPath != null) obj.myPlayMakerPath = playMakerPath;
				break;
			case 2:
				if (obj == null) {obj = new global::SerializableData.GymPopupMessage(); ProtoReader.NoteObject(obj, source);}
				// Unlike ShopLevelState, wire 0 is accepted here and maps to NoExercise; negative
				// values and values above 5 throw.
				int wireValue = source.ReadInt32();
				switch (wireValue) {
					case 0:
						obj.myExercise = SerializableData.GymExercises.NoExercise;
						break;
					case 1:
						obj.myExercise = SerializableData.GymExercises.SquatPull;
						break;
					case 2:
						obj.myExercise = SerializableData.GymExercises.DumbbellRow;
						break;
					case 3:
						obj.myExercise = SerializableData.GymExercises.ChestPress;
						break;
					case 4:
						obj.myExercise = SerializableData.GymExercises.OverheadPress;
						break;
					case 5:
						obj.myExercise = SerializableData.GymExercises.LayingBack;
						break;
					default:
						source.ThrowEnumException(typeof(global::SerializableData.GymExercises), wireValue);
						break;
				}
				break;
			case 3:
				if (obj == null) {obj = new global::SerializableData.GymPopupMessage(); ProtoReader.NoteObject(obj, source);}
				string location = source.ReadString();
				if (location != null) obj.myLocation = location;
				break;
			case 4:
				if (obj == null) {obj = new global::SerializableData.GymPopupMessage(); ProtoReader.NoteObject(obj, source);}
				string item = source.ReadString();
				if (item != null) obj.myItem = item;
				break;
			}
		}
		if (obj == null) {obj = new global::SerializableData.GymPopupMessage(); ProtoReader.NoteObject(obj, source);}
		return obj;
	}
	/// <summary>
	/// Writes a BallPopupMessage as up to five fields; Pace3 is the omitted brand default, and a
	/// zero myBallIndex is left out.
	/// </summary>
	private static void Write(SerializableData.BallPopupMessage obj, ProtoWriter dest) {
		if ((object)obj.GetType() != (object)typeof(SerializableData.BallPopupMessage)) ProtoBuf.Meta.TypeModel.ThrowUnexpectedSubtype(typeof(SerializableData.BallPopupMessage), obj.GetType());
		
		string playMakerPath = obj.myPlayMakerPath;
		if (playMakerPath != null) {
			ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
			ProtoWriter.WriteString(playMakerPath, dest);
		}
		SerializableData.BallBrands ballBrand = obj.myBallBrand;
		// Pace4 through Pace10 go out as wire numbers 1 to 5, so Pace8 is written as 4, not 8; the
		// digits in the names are not the wire values.
		if (ballBrand != SerializableData.BallBrands.Pace3) {
			ProtoWriter.WriteFieldHeader(2, WireType.Variant, dest);
			switch (ballBrand) {
				case SerializableData.BallBrands.Pace3:
					ProtoWriter.WriteInt32(0, dest);
					break;
				case SerializableData.BallBrands.Pace4:
					ProtoWriter.WriteInt32(1, dest);
					break;
				case SerializableData.BallBrands.Pace5:
					ProtoWriter.WriteInt32(2, dest);
					break;
				case SerializableData.BallBrands.Pace6:
					ProtoWriter.WriteInt32(3, dest);
					break;
				case SerializableData.BallBrands.Pace8:
					ProtoWriter.WriteInt32(4, dest);
					break;
				case SerializableData.BallBrands.Pace10:
					ProtoWriter.WriteInt32(5, dest);
					break;
				default:
					ProtoWriter.ThrowEnumException(dest, ballBrand);
					break;
			}
		}
		// A negative index is still written, and as a protocol-buffer int32 it takes ten bytes
		// because negative values are sign-extended.
		int ballIndex = obj.myBallIndex;
		if (ballIndex != 0) {
			ProtoWriter.WriteFieldHeader(3, WireType.Variant, dest);
			ProtoWriter.WriteInt32(ballIndex, dest);
		}
		string location = obj.myLocation;
		if (location != null) {
			ProtoWriter.WriteFieldHeader(4, WireType.String, dest);
			ProtoWriter.WriteString(location, dest);
		}
		string item = obj.myItem;
		if (item != null) {
			ProtoWriter.WriteFieldHeader(5, WireType.String, dest);
			ProtoWriter.WriteString(item, dest);
		}
	}
	/// <summary>
	/// Reads ball popup fields 1 to 5; brand wire numbers 0 to 5 are accepted and anything else
	/// throws.
	/// </summary>
	private static SerializableData.BallPopupMessage Read(SerializableData.BallPopupMessage obj, ProtoReader source) {
		
		int field;
		while ((field = source.ReadFieldHeader()) > 0) {
			switch (field)
			{
			default:
				if (obj == null) {obj = new global::SerializableData.BallPopupMessage(); ProtoReader.NoteObject(obj, source);}
				source.SkipField();
				break;
			case 1:
				if (obj == null) {obj = new global::SerializableData.BallPopupMessage(); ProtoReader.NoteObject(obj, source);}
				string playMakerPath = source.ReadString();
				if (playMakerPath != null) obj.myPlayMakerPath = playMakerPath;
				break;
			case 2:
				if (obj == null) {obj = new global::SerializableData.BallPopupMessage(); ProtoReader.NoteObject(obj, source);}
				// For example, varint 4 becomes Pace8 and varint 0 becomes Pace3.
				int wireValue = source.ReadInt32();
				switch (wireValue) {
					case 0:
						obj.myBallBrand = SerializableData.BallBrands.Pace3;
						break;
					case 1:
						obj.myBallBrand = SerializableData.BallBrands.Pace4;
						break;
					case 2:
						obj.myBallBrand = SerializableData.BallBrands.Pace5;
						break;
					case 3:
						obj.myBallBrand = SerializableData.BallBrands.Pace6;
						break;
					case 4:
						obj.myBallBrand = SerializableData.BallBrands.Pace8;
						break;
					case 5:
						obj.myBallBrand = SerializableData.BallBrands.Pace10;
						break;
					default:
						source.ThrowEnumException(typeof(global::SerializableData.BallBrands), wireValue);
						break;
				}
				break;
			case 3:
				if (obj == null) {obj = new global::SerializableData.BallPopupMessage(); ProtoReader.NoteObject(obj, source);}
				// The index is stored as read, including negative values; no bounds are checked
				// here.
				obj.myBallIndex = source.ReadInt32();
				break;
			case 4:
				if (obj == null) {obj = new global::SerializableData.BallPopupMessage(); ProtoReader.NoteObject(obj, source);}
				string location = source.ReadString();
				if (location != null) obj.myLocation = location;
				break;
			case 5:
				if (obj == null) {obj = new global::SerializableData.BallPopupMessage(); ProtoReader.NoteObject(obj, source);}
				string item = source.ReadString();
				if (item != null) obj.myItem = item;
				break;
			}
		}
		if (obj == null) {obj = new global::SerializableData.BallPopupMessage(); ProtoReader.NoteObject(obj, source);}
		return obj;
	}
	/// <summary>
	/// A standalone exercise value is written as field 1; here NoExercise is written as 0 instead
	/// of being omitted.
	/// </summary>
	private static void Write(SerializableData.GymExercises obj, ProtoWriter dest) {
		ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
		switch (obj) {
			case SerializableData.GymExercises.NoExercise:
				ProtoWriter.WriteInt32(0, dest);
				break;
			case SerializableData.GymExercises.SquatPull:
				ProtoWriter.WriteInt32(1, dest);
				break;
			case SerializableData.GymExercises.DumbbellRow:
				ProtoWriter.WriteInt32(2, dest);
				break;
			case SerializableData.GymExercises.ChestPress:
				ProtoWriter.WriteInt32(3, dest);
				break;
			case SerializableData.GymExercises.OverheadPress:
				ProtoWriter.WriteInt32(4, dest);
				break;
			case SerializableData.GymExercises.LayingBack:
				ProtoWriter.WriteInt32(5, dest);
				break;
			default:
				ProtoWriter.ThrowEnumException(dest, obj);
				break;
		}
	}
	/// <summary>
	/// Reads the raw varint without a header; 0 to 5 map to members, and the incoming obj does not
	/// affect a valid result.
	/// </summary>
	private static SerializableData.GymExercises Read(SerializableData.GymExercises obj, ProtoReader source) {
		
		int wireValue = source.ReadInt32();
		switch (wireValue) {
			case 0:
				return SerializableData.GymExercises.NoExercise;
			case 1:
				return SerializableData.GymExercises.SquatPull;
			case 2:
				return SerializableData.GymExercises.DumbbellRow;
			case 3:
				return SerializableData.GymExercises.ChestPress;
			case 4:
				return SerializableData.GymExercises.OverheadPress;
			case 5:
				return SerializableData.GymExercises.LayingBack;
			default:
				source.ThrowEnumException(typeof(global::SerializableData.GymExercises), wireValue);
				break;
		}
		return obj;
	}
	/// <summary>
	/// A standalone brand is written as field 1, using the same 0 to 5 table as myBallBrand.
	/// </summary>
	private static void Write(SerializableData.BallBrands obj, ProtoWriter dest) {
		ProtoWriter.WriteFieldHeader(1, WireType.Variant, dest);
		switch (obj) {
			case SerializableData.BallBrands.Pace3:
				ProtoWriter.WriteInt32(0, dest);
				break;
			case SerializableData.BallBrands.Pace4:
				ProtoWriter.WriteInt32(1, dest);
				break;
			case SerializableData.BallBrands.Pace5:
				ProtoWriter.WriteInt32(2, dest);
				break;
			case SerializableData.BallBrands.Pace6:
				ProtoWriter.WriteInt32(3, dest);
				break;
			case SerializableData.BallBrands.Pace8:
				ProtoWriter.WriteInt32(4, dest);
				break;
			case SerializableData.BallBrands.Pace10:
				ProtoWriter.WriteInt32(5, dest);
				break;
			default:
				ProtoWriter.ThrowEnumException(dest, obj);
				break;
		}
	}
	/// <summary>
	/// Inverse of the brand table: 0 to 5 return a member, and anything else throws.
	/// </summary>
	private static SerializableData.BallBrands Read(SerializableData.BallBrands obj, ProtoReader source) {
		
		int wireValue = source.ReadInt32();
		switch (wireValue) {
			case 0:
				return SerializableData.BallBrands.Pace3;
			case 1:
				return SerializableData.BallBrands.Pace4;
			case 2:
				return SerializableData.BallBrands.Pace5;
			case 3:
				return SerializableData.BallBrands.Pace6;
			case 4:
				return SerializableData.BallBrands.Pace8;
			case 5:
				return SerializableData.BallBrands.Pace10;
			default:
				source.ThrowEnumException(typeof(global::SerializableData.BallBrands), wireValue);
				break;
		}
		return obj;
	}
	/// <summary>
	/// Maps a type to its key for Serialize and Deserialize: its position in knownTypes, except
	/// that both generic popup types share the base PopupMessage key.
	/// </summary>
	protected override int GetKeyImpl(System.Type type) {
		int index = ((System.Collections.IList) knownTypes).IndexOf(type);
		// For example, PopupMessage of GymPopupMessage sits at index 1 and returns 5, so it is
		// written through the base Write with wrapper field 1; ExerciseList at index 4 returns 4;
		// a type not in the array returns -1.
		switch (index) {
			case 0:
			case 1:
				return 5;
			default:
				return index;
		}
	}
	/// <summary>
	/// Casts value to the type that belongs to key and writes its fields; a key outside 0 to 11
	/// writes nothing.
	/// </summary>
	protected override void Serialize(int key, object value, ProtoWriter dest) {
		switch (key) {
			case 0:
				Write((SerializableData.PopupMessage<global::SerializableData.BallPopupMessage>) value, dest);
				break;
			case 1:
				Write((SerializableData.PopupMessage<global::SerializableData.GymPopupMessage>) value, dest);
				break;
			case 2:
				Write((SerializableData.CurrentExerciseLevel) value, dest);
				break;
			case 3:
				Write((SerializableData.CurrentBallLevel) value, dest);
				break;
			case 4:
				Write((SerializableData.ExerciseList) value, dest);
				break;
			case 5:
				Write((SerializableData.PopupMessage) value, dest);
				break;
			case 6:
				Write((SerializableData.CurrentBallLevelList) value, dest);
				break;
			case 7:
				Write((SerializableData.ShopLevelState) value, dest);
				break;
			case 8:
				Write((SerializableData.GymPopupMessage) value, dest);
				break;
			case 9:
				Write((SerializableData.BallPopupMessage) value, dest);
				break;
			case 10:
				Write((SerializableData.GymExercises) value, dest);
				break;
			case 11:
				Write((SerializableData.BallBrands) value, dest);
				break;
		}
	}
	/// <summary>
	/// Passes the optional existing instance to the typed Read and returns the resulting object,
	/// which for popups may differ from value; an unknown key returns null.
	/// </summary>
	protected override object Deserialize(int key, object value, ProtoReader source) {
		switch (key) {
			case 0:
				return Read((SerializableData.PopupMessage<global::SerializableData.BallPopupMessage>) value, source);
			case 1:
				return Read((SerializableData.PopupMessage<global::SerializableData.GymPopupMessage>) value, source);
			case 2:
				return Read((SerializableData.CurrentExerciseLevel) value, source);
			case 3:
				return Read((SerializableData.CurrentBallLevel) value, source);
			case 4:
				return Read((SerializableData.ExerciseList) value, source);
			case 5:
				return Read((SerializableData.PopupMessage) value, source);
			case 6:
				return Read((SerializableData.CurrentBallLevelList) value, source);
			case 7:
				// The enum keys go through helpers because value may be null, and unboxing null to
				// an enum would throw.
				return global::DataSerializer.ReadShopLevelState(value, source);
			case 8:
				return Read((SerializableData.GymPopupMessage) value, source);
			case 9:
				return Read((SerializableData.BallPopupMessage) value, source);
			case 10:
				return global::DataSerializer.ReadGymExercises(value, source);
			case 11:
				return global::DataSerializer.ReadBallBrands(value, source);
		}
		return null;
	}
	/// <summary>
	/// Unboxes a supplied value or falls back to the enum default; either way the member returned
	/// for valid input comes from the stream, so the fallback only fills the parameter.
	/// </summary>
	internal static object ReadShopLevelState(object value, ProtoReader source) {
		if (value != null) {
			return Read((SerializableData.ShopLevelState)value, source);
		}
		return Read(default(SerializableData.ShopLevelState), source);
	}
	/// <summary>
	/// Same null-tolerant unboxing as ReadShopLevelState, for GymExercises.
	/// </summary>
	internal static object ReadGymExercises(object value, ProtoReader source) {
		if (value != null) {
			return Read((SerializableData.GymExercises)value, source);
		}
		return Read(default(SerializableData.GymExercises), source);
	}
	/// <summary>
	/// Same null-tolerant unboxing, for BallBrands.
	/// </summary>
	internal static object ReadBallBrands(object value, ProtoReader source) {
		if (value != null) {
			return Read((SerializableData.BallBrands)value, source);
		}
		return Read(default(SerializableData.BallBrands), source);
	}
}
