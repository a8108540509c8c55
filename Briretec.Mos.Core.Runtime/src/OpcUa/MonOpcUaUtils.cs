/*
 * Static helpers that connect the runtime's own data types, statuses and access rights with the
 * OPC UA stack. Data types map both ways. A MonDataType or CLR type resolves to an OPC UA
 * DataTypeId, and an id plus value rank resolves back. IsKnownOpcUaDataType accepts the same id
 * and rank combinations that GetDataTypeByOpcUa converts without throwing. Extension methods split
 * browsed references, derive a per-call timeout from the request deadline and turn exceptions into
 * ServiceResults. Nothing is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Briretec.Mos.Core.OpcUa;
using Briretec.Mos.Core.Tags;
using Briretec.Mos.Core.Utils;
using Opc.Ua;
using Opc.Ua.Server;
using Briretec.Mos.Core.DataSources;
using Briretec.Mos.Core.DataTypes;
using Briretec.Mos.Core.Validation;

namespace Briretec.Mos.Core.Runtime.OpcUa
{
	public static class MonOpcUaUtils
	{
		#region Data Members

		public const uint UNSPECIFIED_NUM_OF_VALUES = 0x0;
		public const ushort SYSTEM_NAMESPACE_INDEX  = 0x0;
		public static readonly DateTime UnspecifiedTime = MonDateTimeUtils.UnspecifiedTime;

		#endregion Data Members

		#region Methods

		#region MonRuntimeValueStatus

		/// <summary>
		/// The raw 32-bit Code of the OPC UA status goes to the runtime status as it is; no
		/// translation table is applied here.
		/// </summary>
		public static MonRuntimeValueStatus TransformOpcUaCodeToStatus( StatusCode statusCode )
		{
			return new MonRuntimeValueStatus( statusCode.Code );
		}

		#endregion MonRuntimeValueStatus

		#region MonDataType <-> DataTypeId

		/// <summary>
		/// The value rank is not part of the result; GetValueRank gives it for the same type. Any
		/// other MonDataType, and null, matches no check and throws ArgumentOutOfRangeException.
		/// </summary>
		public static NodeId GetOpcUaDataTypeId( MonDataType dataType )
		{
			if (dataType is MonBooleanDataType) return DataTypeIds.Boolean;
			if (dataType is MonByteDataType) return DataTypeIds.Byte;
			if (dataType is MonWordDataType) return DataTypeIds.UInt16;
			if (dataType is MonAsciiStringDataType) return DataTypeIds.String;
			if (dataType is MonIntDataType) return DataTypeIds.Int16;
			if (dataType is MonDwordDataType) return DataTypeIds.UInt32;
			if (dataType is MonDintDataType) return DataTypeIds.Int32;
			if (dataType is MonFloatDataType) return DataTypeIds.Float;
			if (dataType is MonDoubleDataType) return DataTypeIds.Double;
			if (dataType is MonLongDataType) return DataTypeIds.Int64;
			if (dataType is MonQwordDataType) return DataTypeIds.UInt64;
			if (dataType is MonDateTimeDataType) return DataTypeIds.DateTime;
			
			throw new ArgumentOutOfRangeException();
		}

		/// <summary>
		/// Matching is by TypeCode, so an enum maps through its underlying integer type, e.g. an
		/// Int32-based enum gives Int32. A null type yields TypeCode.Empty, and types such as Char,
		/// SByte or Decimal fall to the default and throw.
		/// </summary>
		public static NodeId GetOpcUaDataTypeId( Type type )
		{
			switch (Type.GetTypeCode( type ))
			{
				case TypeCode.Boolean: return DataTypeIds.Boolean;
				case TypeCode.Byte: return DataTypeIds.Byte;
				case TypeCode.UInt16: return DataTypeIds.UInt16;
				case TypeCode.String: return DataTypeIds.String;
				case TypeCode.Int16: return DataTypeIds.Int16;
				case TypeCode.UInt32: return DataTypeIds.UInt32;
				case TypeCode.Int32: return DataTypeIds.Int32;
				case TypeCode.Single: return DataTypeIds.Float;
				case TypeCode.Double: return DataTypeIds.Double;
				case TypeCode.Int64: return DataTypeIds.Int64;
				case TypeCode.UInt64: return DataTypeIds.UInt64;
				case TypeCode.DateTime: return DataTypeIds.DateTime;
				default: throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Only scalar and one-dimensional ranks pass, and String passes only as a scalar. UtcTime
		/// is accepted next to DateTime, so a true result means GetDataTypeByOpcUa will convert the
		/// same id and rank.
		/// </summary>
		public static bool IsKnownOpcUaDataType( NodeId id, int rank )
		{
			if ((rank != ValueRanks.Scalar) && (rank != ValueRanks.OneDimension))
				return false;
            
			if (id == DataTypeIds.Boolean) return true;
			if (id == DataTypeIds.Byte) return true;
			if (id == DataTypeIds.UInt16) return true;
			if (id == DataTypeIds.String && rank == ValueRanks.Scalar) return true;
			if (id == DataTypeIds.Int16) return true;
			if (id == DataTypeIds.UInt32) return true;
			if (id == DataTypeIds.Int32) return true;
			if (id == DataTypeIds.Float) return true;
			if (id == DataTypeIds.Double) return true;
			if (id == DataTypeIds.Int64) return true;
			if (id == DataTypeIds.UInt64) return true;
			if (id == DataTypeIds.DateTime) return true;
			if (id == DataTypeIds.UtcTime) return true;

			return false;
		}

		/// <summary>
		/// Examples: UInt16 with OneDimension gives WordArray, and UtcTime with Scalar gives
		/// DateTime. A String array throws with parameter name "rank", and an unknown id throws
		/// with no parameter name.
		/// </summary>
		public static MonDataType GetDataTypeByOpcUa( NodeId id, int rank )
		{
			if ((rank != ValueRanks.Scalar) && (rank != ValueRanks.OneDimension))
				throw new ArgumentOutOfRangeException( "rank" );
			
			bool isArray = rank == ValueRanks.OneDimension;
			

			if (id == DataTypeIds.Boolean) return (isArray ? MonDataType.BooleanArray : MonDataType.Boolean);
			if (id == DataTypeIds.Byte) return (isArray ? MonDataType.ByteArray : MonDataType.Byte);
			if (id == DataTypeIds.UInt16) return (isArray ? MonDataType.WordArray : MonDataType.Word);
			if (id == DataTypeIds.String)
			{
				if (isArray)
					throw new ArgumentOutOfRangeException( "rank" );
				
				return MonDataType.String;
			}

			if (id == DataTypeIds.Int16) return (isArray ? MonDataType.IntArray : MonDataType.Int);
			if (id == DataTypeIds.UInt32) return (isArray ? MonDataType.DWordArray : MonDataType.DWord);
			if (id == DataTypeIds.Int32) return (isArray ? MonDataType.DIntArray : MonDataType.DInt);
			if (id == DataTypeIds.Float) return (isArray ? MonDataType.FloatArray : MonDataType.Float);
			if (id == DataTypeIds.Double) return (isArray ? MonDataType.DoubleArray : MonDataType.Double);
			if (id == DataTypeIds.Int64) return (isArray ? MonDataType.LongArray : MonDataType.Long);
			if (id == DataTypeIds.UInt64) return (isArray ? MonDataType.QWordArray : MonDataType.QWord);
			if (id == DataTypeIds.DateTime || id == DataTypeIds.UtcTime) return (isArray ? MonDataType.DateTimeArray : MonDataType.DateTime);

			throw new ArgumentOutOfRangeException();
		}

		#endregion MonDataType <-> DataTypeId

		/// <summary>
		/// Only the CurrentRead and CurrentWrite bits are read. Example: 0x03 gives "Read,Write"
		/// with Read|Write. 0 gives "None" with None. A byte with only other bits set, such as
		/// HistoryRead (4), gives an empty string and None.
		/// </summary>
		public static string GetAccessLevelDisplayText( byte accessLevel, out MonTagAccessRights accessRights )
		{
			StringBuilder sb = new StringBuilder();
			accessRights = MonTagAccessRights.None;
			
			if (accessLevel == (int) AccessLevels.None)
			{
				sb.Append( "None" );
				accessRights = MonTagAccessRights.None;
			}
			
			if ((accessLevel & (int)AccessLevels.CurrentRead) == (int) AccessLevels.CurrentRead)
			{
				sb.Append( "Read" );
				accessRights |= MonTagAccessRights.Read;
			}

			if ((accessLevel & (int)AccessLevels.CurrentWrite) == (int) AccessLevels.CurrentWrite)
			{
				// The comma goes in only after "Read"; "None" never comes first here, because a
				// zero byte has neither bit set.
				if (sb.Length > 0) sb.Append( "," );
				sb.Append( "Write" );
				accessRights |= MonTagAccessRights.Write;
			}
			
			return sb.ToString();
		}


		public static int GetValueRank( MonDataType type )
		{
			return (type.IsArray ? ValueRanks.OneDimension : ValueRanks.Scalar);
		}

		/// <summary>
		/// Drains the source until Next returns null. References whose NodeStateReference target
		/// implements IMonOpcUaNode go to the returned list and are kept out of target. All other
		/// references are added to target in browse order. The list is always created and stays
		/// empty if nothing matches.
		/// </summary>
		public static void PopulateStandardReferences( this INodeBrowser source, NodeBrowser target, out IList<NodeStateReference> nonStandardReferences )
		{
			nonStandardReferences = new List<NodeStateReference>();

			while (true)
			{
				IReference reference = source.Next();
				if (reference == null) break;

				NodeStateReference nsReference = reference as NodeStateReference;
				if (nsReference != null && (nsReference.Target is IMonOpcUaNode))
				{
					nonStandardReferences.Add( nsReference );
					continue;
				}

				target.Add( reference );
			}
		}

		/// <summary>
		/// Without a ServerSystemContext, or once the deadline has passed, the result is
		/// Int32.MaxValue.
		/// </summary>
		public static int GetOperationTimeoutMillis(  this ISystemContext systemContext )
		{
			ServerSystemContext serverSystemContext = systemContext as ServerSystemContext;
			if (serverSystemContext == null)
				return Int32.MaxValue;

			TimeSpan timeout = serverSystemContext.OperationDeadline - DateTime.UtcNow;
			if (timeout.TotalMilliseconds <= 0)
				return Int32.MaxValue;

			try
			{
				// Deadlines at least 2500 ms away lose 2500 ms, e.g. 10000 ms left gives 7500.
				// Shorter ones are returned whole, e.g. 2000 stays 2000. Fractions are truncated
				// by the cast.
				return checked((int)((timeout.TotalMilliseconds / 2500.0 >= 1.0)
								 ? timeout.TotalMilliseconds - 2500
								 : timeout.TotalMilliseconds));
			}
			catch (OverflowException)
			{
				// The checked cast throws when the remaining time exceeds the int range, e.g. for
				// a very distant deadline, and that case also returns Int32.MaxValue.
				return Int32.MaxValue;
			}
		}
		
		/// <summary>
		/// The order of the checks matters: ArgumentOutOfRangeException derives from
		/// ArgumentException, so it must be tested first to get BadOutOfRange and not
		/// BadInvalidArgument.
		/// </summary>
		public static ServiceResult ToServiceResult( this Exception exception )
		{
			string message;
			StatusCode statusCode;
			
			if (exception is InvalidCastException)
			{
				message = exception.Message;
				statusCode = StatusCodes.BadTypeMismatch;
			}
			else if (exception is ArgumentOutOfRangeException)
			{
				message = exception.Message;
				statusCode = StatusCodes.BadOutOfRange;
			}
			else if (exception is ArgumentException)
			{
				message = exception.Message;
				statusCode = StatusCodes.BadInvalidArgument;
			}
			else if (exception is MonValidationException)
			{
				message = exception.Message;
				statusCode = StatusCodes.BadInvalidArgument;
			}
			else if (exception is global::System.Reflection.TargetInvocationException)
			{
				Exception innerException = ((global::System.Reflection.TargetInvocationException)exception).InnerException;
				// The inner exception's message is used when there is one, but the status stays
				// the generic Bad.
				message = innerException?.Message ?? exception.Message;
				statusCode = StatusCodes.Bad;
			}
			else if (exception is NotSupportedException)
			{
				message = exception.Message;
				statusCode = StatusCodes.BadNotSupported;
			}
			else
			{
				message = exception.Message;
				statusCode = StatusCodes.Bad;
			}

			return new ServiceResult( statusCode, message );
		}
		
		#endregion Methods
	}
}
