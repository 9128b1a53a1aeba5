using System.Collections.Generic;
using System.Threading.Tasks;
using Gnss.Greis;

namespace Gnss.RcParamModels
    {
    /// <summary>
    /// Interface for Changable
    /// </summary>
    public interface IChangable
        {
        /// <summary>
        /// Gets or sets a value indicating whether the value of the param was changed.
        /// </summary>
        bool IsChanged { get; set; }
        }

    /// <summary>
    /// Interface for one param model.
    /// </summary>
    public interface IParamModel
        {
        /// <summary>
        /// Gets the param.
        /// </summary>
        string Param { get; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        string Value { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the param is error.
        /// </summary>
        bool IsError { get; set; }

        /// <summary>
        /// Gets or sets the error string.
        /// </summary>
        string ErrorString { get; set; }

        /// <summary>
        /// Gets the print command.
        /// </summary>
        IGreisCommand PrintCommand { get; }

        /// <summary>
        /// Gets the set command.
        /// </summary>
        IGreisCommand SetCommand { get; }
        }

    /// <summary>
    /// Interface for prams packet model
    /// </summary>
    public interface IParamsPacketModel
        {
        /// <summary>
        /// Collection of parameter models.
        /// </summary>
        IEnumerable<IParamModel> Params { get; }

        /// <summary>
        /// Requests the actual values of all params from the RC.
        /// </summary>
        /// <param name="rc"></param>
        Task PrintAsync(IRcModel rc);

        /// <summary>
        /// Sets up all the needed changes to the RC  
        /// </summary>
        /// <param name="rc"></param>
        Task SetAsync(IRcModel rc);
        }
    }
