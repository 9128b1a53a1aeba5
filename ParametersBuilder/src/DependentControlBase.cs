/*
 * Keeps a dependent control in step with a main control. When the main control's Value changes, a
 * matching entry in DependentItem.ValueMap sets ControlBase's value, after a yes/no prompt if that
 * entry asks for confirmation. The last accepted main value is cached in _currentValue, which is
 * also used to restore the main control when the user declines. SetVisibility shows or collapses
 * ControlBase from the item's flag.
 */
using AuxControls;
using LocalResources.Properties;
using NetFwBase;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

namespace ParametersBuilder
{
   public class DependentControlBase : ControlBaseDecorator
   {
      public DependentItem DependentItem { get; private set; }
      /// <summary>
      /// Last main value handled: repeats of it are skipped, and it is written back to the main
      /// control when a confirmation is refused.
      /// </summary>
      protected string _currentValue { get; set; }

      public DependentControlBase( DependentItem dependentItem )
      {
         DependentItem = dependentItem;
      }

      public virtual void InitDependValueCashing( ControlBase main )
      {
      }

      public virtual void MainPropertyChanged( object sender, PropertyChangedEventArgs e )
      {
         if( e.PropertyName != "Value" )
            return;

         var control = sender as ControlBase;
         if( control == null || ControlBase == null || _currentValue == control.Value )
            return;
         // The first non-empty value only seeds the cache, so it never pushes a mapped value into
         // ControlBase.
         if( string.IsNullOrEmpty( _currentValue ) )
         {
            _currentValue = control.Value;
            return;
         }

         // The lookup and updates are queued on the dispatcher instead of running inside the
         // change notification.
         Dispatcher.BeginInvoke( new Action( () =>
         {
            var currentMapValue = DependentItem.ValueMap.FirstOrDefault( v => v.MainValue == control.Value );
            // A value with no map entry is just remembered, and ControlBase is left unchanged.
            if( currentMapValue == null )
            {
               _currentValue = control.Value;
               return;
            }

            if( currentMapValue.Confirmation &&
                UIUtilities.ShowConfirmationMessageBox( string.Format( CultureInfo.CurrentUICulture,
                   Resources.DependentConfirmationString, ControlBase.Name, currentMapValue.DependValue, control.Name,
                   control.Value ) ) ==
                MessageBoxResult.No )
            {
               // Writing the old value back raises another Value change, but it equals
               // _currentValue, so the handler returns early.
               control.Value = _currentValue;
               control.IsChanged = false;
               return;
            }

            if( DependentItem.IsList )
            {
               if( ControlBase.Value.Contains( "n," ) || ControlBase.Value.Contains( "y," ) )
               {
                  // Replaces each standalone n or y item in a brace- or comma-separated list, e.g.
                  // "{n,y,abc}" with DependValue "y" becomes "{y,y,abc}".
                  ControlBase.Value = Regex.Replace( ControlBase.Value, @"(?<=^|[{,])[ny](?=[,}]|$)",
                     currentMapValue.DependValue );
               }
            }
            else
            {
               ControlBase.Value = currentMapValue.DependValue;
            }

            _currentValue = control.Value;
         } ) );
      }

      public virtual void SetVisibility()
      {
         if( ControlBase == null )
            return;

         ControlBase.Visibility = DependentItem.Visibility ? Visibility.Visible : Visibility.Collapsed;
      }
   }
}
