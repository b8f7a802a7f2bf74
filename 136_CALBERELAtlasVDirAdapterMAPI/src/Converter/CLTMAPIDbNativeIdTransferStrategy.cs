/*
 * Copies the entry id held in the per-record parameter into the mapped destination column. The
 * source record is not read; the value comes from a CLTMAPITransferStrategyData passed as a_param.
 */
using System;

using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Mapping;


namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Converter
{
	// /////////////////////////////////////////////////////////////////////
	//
	// represents entryId
	//

	internal class CLTMAPIDbNativeIdTransferStrategy : IVDTransferStrategy
	{

		#region IVDTransferStrategy Member

		public bool Transfer(   IVDRecord               a_sourceVals,
								VDMappingEntry          a_mappingEntry,
								int                     a_recordNo,
								bool                    a_skipOnMissingSource,
								object                  a_param,
								IVDValue                a_destVal,
							ref bool				    a_moreValuesAvailable,
							    AddPostRecordProzessing a_addPostRecordProzessing 
			              )
		{
			// no param
			CLTMAPITransferStrategyData strategyData = null;
			// A null parameter and a parameter of any other type both end here with false before
			// the column is touched, so a_destVal stays as the caller passed it.
			if(a_param == null || (strategyData = a_param as CLTMAPITransferStrategyData) == null)
			{
				return false;
			}

            // Once the parameter is accepted, the column name is taken from the mapping entry and
            // the data's EntryId is added as the value.
            a_destVal.Column = a_mappingEntry.Destination;
            // set it as value
            a_destVal.AddValue(strategyData.EntryId);

			return true;
		}
		#endregion

	} // end of	class CLTMAPIDbNativeIdTransferStrategy
}
