/*
 * A way of obtaining an item. It exposes Obtain, the Processed and Canceled events, its
 * ObtainerType, extra button texts and a settable text key.
 */
using System;
using System.Collections.Generic;

namespace Services.StuffObtainigService
{
  public interface IObtainer
  {
    event Action Processed;
    event Action Canceled;
    
    ObtainerType ObtainerType { get; }

    IEnumerable<string> AdditionalButtonText { get; }

    string PressOneMoreTimeTextKey { get; set; }

    void Obtain();
  }
}
