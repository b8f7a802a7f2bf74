namespace CALBEREL.Atlas.IM
{
   using System;
   using System.ServiceModel;
   using CALBEREL.Atlas.Connection;

   /// <summary>
   /// Callback contract to pass IM change events to the IM interface.
   /// </summary>
   [ServiceContract(Namespace = "http://CALBEREL.XPhone.IMServicesContract")]
   [ATWcfShieldExceptions(true, true)]
   public interface IIMServicesCallbackContract : IATServiceBaseCallbackContract, IIMClientCallbackContract
   {
      /// <summary>
      /// Process a custom IM contract operation for IIMClientCallbackContract.
      /// </summary>
      /// <param name="a_requestMessage">
      /// A message that can be used to pass an instance of the custom <see cref="OperationContractAttribute"/>.
      /// </param>
      /// <returns>
      /// The <see cref="System.ServiceModel.Channels.Message"/> that returns a generic result from the custom <see cref="OperationContractAttribute"/>.
      /// </returns>
      [OperationContract(Action = "*", ReplyAction = "*")]
      System.ServiceModel.Channels.Message ProcessUnknownMessage(System.ServiceModel.Channels.Message a_requestMessage);
   } // interface IIMServicesCallbackContract

   /// <summary>
   /// Interface exported by the IM service.
   /// </summary>
   [ServiceContract(Namespace = "http://CALBEREL.XPhone.IMServicesContract", SessionMode = SessionMode.Required, CallbackContract = typeof(IIMServicesCallbackContract))]
   [ATWcfShieldExceptions(true, true)]
   public interface IIMServicesContract : IATServiceBaseContract, IIMClientContract
   {
      /// <summary>
      /// Process a custom IM contract operation.
      /// </summary>
      /// <param name="a_requestMessage">
      /// A message that can be used to pass an instance of the custom <see cref="OperationContractAttribute"/>.
      /// </param>
      /// <returns>
      /// The <see cref="System.ServiceModel.Channels.Message"/> that returns a generic result from the custom <see cref="OperationContractAttribute"/>.
      /// </returns>
      [OperationContract(Action = "*", ReplyAction = "*")]
      System.ServiceModel.Channels.Message ProcessUnknownMessage(System.ServiceModel.Channels.Message a_requestMessage);
   } // interface IIMServicesContract
}
