using System.Collections.Generic;
using Solmera.Dalnoren.Framework;


namespace Solmera.Dalnoren.Hart
{
    /// <summary>
    /// Definition of all functions for specific device
    /// </summary>
    public class CommandInfo
    {
        /// <summary>
        /// The transaction and response code lists are kept by reference, not copied, so later
        /// changes the caller makes to them show through this instance.
        /// </summary>
        public CommandInfo(uint number, string name, List<Transaction> transactions, List<ResponseCode> responseCodes, HartMode hartMode)
        {
            Number = number;
            Name = name;
            Transactions = transactions;
            ResponseCodes = responseCodes;
            HartMode = hartMode;
        }

        /// <summary>
        /// Hart command number
        /// </summary>
        public uint Number { get; }
        /// <summary>
        /// Hart command name
        /// </summary>
        public string Name { get; }
        /// <summary>
        /// Hart command mode, this information is needed for using this command in points processor and caching
        /// </summary>
        public HartMode HartMode { get; }
        /// <summary>
        /// Hart command transactions
        /// </summary>
        public List<Transaction> Transactions { get; }
        /// <summary>
        /// Hart response codes
        /// </summary>
        public List<ResponseCode> ResponseCodes { get; }
    }

    /// <summary>
    /// Field device model of hart device with all functions availible on device
    /// </summary>
    public class HartFieldDeviceModel
    {
        /// <summary>
        /// All command availible on this device
        /// </summary>
        public List<CommandInfo> CommandsInfo { get; } = new List<CommandInfo>();
    }

    /// <summary>
    /// Response code from hart response
    /// </summary>
    public class ResponseCode
    {
        /// <summary>
        /// Value is a single byte, so codes range from 0 to 255.
        /// </summary>
        public ResponseCode(byte value, LevelType level, string description)
        {
            Value = value;
            Level = level;
            Description = description;
        }

        /// <summary>
        /// Response code value
        /// </summary>
        public byte Value { get; }
        /// <summary>
        /// Response code type
        /// </summary>
        public LevelType Level { get; }
        /// <summary>
        /// Response code description
        /// </summary>
        public string Description { get; }
    }

    /// <summary>
    /// Definition of transactions for specific device
    /// </summary>
    public class Transaction
    {
        /// <summary>
        /// Request and Response are kept by reference as given. Expression binds in them have no
        /// Variable until CalculateVariable is called with a model.
        /// </summary>
        public Transaction(uint number, string name, OperationType operation, List<Bind> request, List<Bind> response)
        {
            Number = number;
            Name = name;
            Operation = operation;
            Request = request;
            Response = response;
        }

        /// <summary>
        /// Transaction number
        /// </summary>
        public uint Number { get; }
        /// <summary>
        /// Transaction name, for easier orientation in specification
        /// </summary>
        public string Name { get; }
        /// <summary>
        /// Operation type, Read or Write
        /// </summary>
        public OperationType Operation { get; }
        /// <summary>
        /// Request code and data
        /// </summary>
        public List<Bind> Request { get; }
        /// <summary>
        /// Response code and data
        /// </summary>
        public List<Bind> Response { get; }
    }
}
