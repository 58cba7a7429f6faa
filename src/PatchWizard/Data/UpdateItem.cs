/*
 * Pairs a Guid identifier with an UpdateItemType to describe one update item.
 */
using System;

namespace PatchWizard.Data
{
    class UpdateItem
    {
        public Guid Id { get; set; }
        public UpdateItemType Type { get; set; }
    }
}
