/*
 * Builds and displays user error messages through a COM error-services factory. Each helper wraps
 * one error-info object, filled with a message ID, error type, UI type and parameters, and tagged
 * with a message resource file in the application's base directory. Sub-messages are further
 * wrapped objects added to its SubErrors list, and AddSubMessage also raises the parent's error
 * type when the sub-message is more severe. ShowMessage hands the assembled tree to the message
 * output interface, and Result reads the response from the same object.
 */
namespace torneTec.VariablesManagementLibrary.Helpers
{
    using torneTec.CmnDSErrorServicesInterfacesLib;
    using torneTec.CmnDSErrorServicesLib;
    using System;
    using torneTec.VariablesManagement;

    internal class ErrorServicesHelper
    {
        /// <summary>
        /// Path of the message resource file, built from the application's base directory. Field
        /// initializers run before the constructor body, so the path is already set when the
        /// constructor assigns it.
        /// </summary>
        readonly string moduleName = AppDomain.CurrentDomain.BaseDirectory + "VariablesManagement.en-us.msgres";

        private IDsUserErrorInfo errorInfo;

        public ErrorServicesHelper(uint messageID, DsUserErrorTypeConstant errorType,DsUserInterfaceTypeConstant interfaceType,params object[] parameters)
        {
            UserErrorMessageFactoryClass factory = new UserErrorMessageFactoryClass();
            IDsUserMessageInfo userMessage;

            // The factory creates the object from the GUID of IDsUserMessageInfo, and the same
            // object is then used through its error-info interface.
            Guid guid = typeof(IDsUserMessageInfo).GUID;
            userMessage = factory.CreateObject(ref guid) as IDsUserMessageInfo;

            userMessage.UIType = interfaceType;   
            
            errorInfo = userMessage as IDsUserErrorInfo;

            errorInfo.MessageID = messageID;
            errorInfo.ModuleName = moduleName;
            errorInfo.ErrorType = errorType;
            errorInfo.Parameters = parameters;
        }

        /// <summary>
        /// Reads the result through the message-info interface of the same object that ShowMessage
        /// displays.
        /// </summary>
        public DsUserInterfaceResultConstant Result
        {
            get
            {
                IDsUserMessageInfo userInfo = errorInfo as IDsUserMessageInfo;
                return userInfo.Result;
            }
        }

        /// <summary>
        /// Reuses the existing error-info object and overwrites each field the constructor set;
        /// sub-messages that were already added are left in place.
        /// </summary>
        public void SetMessage(uint messageID, DsUserErrorTypeConstant errorType, DsUserInterfaceTypeConstant interfaceType, params object[] parameters)
        {
            if (errorInfo != null)
            {
                (errorInfo as IDsUserMessageInfo).UIType = interfaceType;
                errorInfo.MessageID = messageID;
                errorInfo.ModuleName = moduleName;
                errorInfo.ErrorType = errorType;
                errorInfo.Parameters = parameters;
            }
        }

        /// <summary>
        /// Attaches another helper's object directly. Unlike AddSubMessage, this leaves the
        /// parent's error type unchanged.
        /// </summary>
        public void AddSubMessages( ErrorServicesHelper subMessages)
        {
            errorInfo.SubErrors.Add(subMessages.errorInfo);
        }

        public void AddSubMessage(uint messageID, DsUserErrorTypeConstant errorType, DsUserInterfaceTypeConstant interfaceType, params object[] parameters)
        {
            if (errorInfo != null)
            {
                ErrorServicesHelper subMessages = new ErrorServicesHelper(messageID, errorType, interfaceType, parameters);

                errorInfo.SubErrors.Add(subMessages.errorInfo);

                // Severity only moves up, in the order Information, Warning, Alert, UserError,
                // then the four error kinds. A Warning parent given an Alert sub-message becomes
                // Alert, while an Error parent given a Warning stays Error. Among SystemError,
                // InternalError, Error and FatalError nothing changes, so a FatalError sub-message
                // under an Error parent leaves the parent at Error.
                switch (errorType)
                {
                    case DsUserErrorTypeConstant.DsUserErrorTypeInformation:
                        break;
                    case DsUserErrorTypeConstant.DsUserErrorTypeWarning:
                        if (errorInfo.ErrorType == DsUserErrorTypeConstant.DsUserErrorTypeInformation)
                        {
                            errorInfo.ErrorType = errorType;
                        }
                        break;
                    case DsUserErrorTypeConstant.DsUserErrorTypeAlert:
                        if (errorInfo.ErrorType == DsUserErrorTypeConstant.DsUserErrorTypeInformation ||
                             errorInfo.ErrorType == DsUserErrorTypeConstant.DsUserErrorTypeWarning)
                        {
                            errorInfo.ErrorType = errorType;
                        }
                        break;
                    case DsUserErrorTypeConstant.DsUserErrorTypeUserError:
                        if (errorInfo.ErrorType == DsUserErrorTypeConstant.DsUserErrorTypeInformation ||
                             errorInfo.ErrorType == DsUserErrorTypeConstant.DsUserErrorTypeWarning ||
                             errorInfo.ErrorType == DsUserErrorTypeConstant.DsUserErrorTypeAlert)
                        {
                            errorInfo.ErrorType = errorType;
                        }
                        break;
                    case DsUserErrorTypeConstant.DsUserErrorTypeSystemError:
                    case DsUserErrorTypeConstant.DsUserErrorTypeInternalError:
                    case DsUserErrorTypeConstant.DsUserErrorTypeError:
                    case DsUserErrorTypeConstant.DsUserErrorTypeFatalError:
                        if (errorInfo.ErrorType == DsUserErrorTypeConstant.DsUserErrorTypeInformation ||
                             errorInfo.ErrorType == DsUserErrorTypeConstant.DsUserErrorTypeWarning ||
                             errorInfo.ErrorType == DsUserErrorTypeConstant.DsUserErrorTypeAlert ||
                             errorInfo.ErrorType == DsUserErrorTypeConstant.DsUserErrorTypeUserError)
                        {
                            errorInfo.ErrorType = errorType;
                        }
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Wraps the exception text as the only parameter of the IDS_T_STRING message, with UI type
        /// None when automation is enabled and a basic message box otherwise. The parent's error
        /// type is not raised.
        /// </summary>
        protected void AddComErrorAsSubMessage(System.Runtime.InteropServices.COMException exception, bool automationEnabled = false)
        {
            if (errorInfo != null)
            {
                ErrorServicesHelper subMessages;

                if (automationEnabled == true)
                {
                    subMessages = new ErrorServicesHelper(Messages.IDS_T_STRING, DsUserErrorTypeConstant.DsUserErrorTypeError, DsUserInterfaceTypeConstant.DsUserInterfaceTypeNone, exception.Message);
                }
                else
                {
                    subMessages = new ErrorServicesHelper(Messages.IDS_T_STRING, DsUserErrorTypeConstant.DsUserErrorTypeError, DsUserInterfaceTypeConstant.DsUserInterfaceTypeBasicMsgBox, exception.Message);
                }

                errorInfo.SubErrors.Add(subMessages.errorInfo);
            }
        }

        /// <summary>
        /// Casts the wrapped object to its output interface, which displays the message together
        /// with its sub-messages.
        /// </summary>
        public void ShowMessage()
        {
            IDsUserMessageOutput outInfo = errorInfo as IDsUserMessageOutput;
            outInfo.ShowMessage();
        }
        public void AddSubErrorException(System.Runtime.InteropServices.COMException exception, bool automationEnabled = false)
        {
            AddComErrorAsSubMessage(exception, automationEnabled);
        }
    }
}
