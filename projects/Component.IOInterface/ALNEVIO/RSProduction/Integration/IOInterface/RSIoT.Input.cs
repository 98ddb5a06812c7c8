/*
 * Handles outgoing messages for inputs: SendLearnMessage stamps the first data sample interval
 * with no start time and queues an MQTT learn message with its sample count. Input_PropertyChanged
 * resends an input's settings when a settings property changes, unless sending is disabled.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DataRepositoryShared.Syncronization;
using ALNEVIO.RSProduction.Data.Client.Model;
using ALNEVIO.RSProduction.Framework.Data.Model;
using Library.MQTT;
using Module.IOInterface.Code;

namespace ALNEVIO.RSProduction.Integration.IOInterface
{
	public partial class RSIoT : IIOUnit
	{
		/// <summary>
		/// Send message with settings to enable data acquisition.
		/// </summary>
		private void SendLearnMessage()
		{
			// Find the first interval that has not been started yet:
			dynamic interval = ( (RSReferenceCollectionBase)IOInterfaceInstance.DataSampleIntervals ).FirstOrDefault( x => ( (dynamic)x ).IntervalStart == null );

			// When every interval already has a start time, nothing is sent.
			if ( interval != null )
			{
				// Mark the start time:
				interval.IntervalStart = RSDateTime.Now;

				// Send learn message:
				MQTTMessage msg = new MQTTMessage();
				msg.Topic = LearnTopic;
				msg.MessageCreated = RSDateTime.Now;
				// The payload is JSON; for example, Samples 500 gives {"samples": 500}.
				msg.Payload = "{\"samples\": " + interval.Samples + "}";

				MQTTManager.Current.AddMessage( msg );
			}
		}

		private void Input_PropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			dynamic input = sender;

			if ( !disableSendAccSettings )
			{
				switch ( e.PropertyName )
				{
					// Status, counter, event and debug properties are skipped, so they never
					// trigger a settings resend.
					case "Status":
					case "UpEventsCounter":
					case "DownEventsCounter":
					case "LastUpEvent":
					case "LastDownEvent":
					case "Debug":
						break;
					default:
						// The changed property is matched to a metadata column by its caption, and
						// only a column that is not calculated triggers SetInputSettings.
						if ( !( (IRSProxyItem)input ).MetaEntity.Columns.Values.FirstOrDefault( delegate ( RSMetaField x ) { return x.Caption == e.PropertyName; } ).IsCalculated )
							SetInputSettings( input );
						break;
				}
			}
		}

	}

}
