/*
 * A work order bundles a header, its lines as OrderDetails and its payments as OrderPayment
 * entries. The header carries codes, store codes, totals, an order number and an optional delivery
 * address. Both lists and the address stay null until a caller assigns them.
 */
using System;
using System.Collections.Generic;

namespace ElriVelModels
{
    public class WorkOrder
    {
        public string ActionType { get; set; }

        public string Barcode { get; set; }
        /// <summary>
        /// Left unset, this is DateTime.MinValue.
        /// </summary>
        public DateTime CreateTime { get; set; }
        public string CurrencyCode { get; set; }
        public DeliveryAddress DeliveryAddress { get; set; }
        public string Notes { get; set; }

        public string Code { get; set; }
        public string CreateStoreCode { get; set; }
        public string DeliveryStoreCode { get; set; }
        /// <summary>
        /// An int starting at 0, unlike the decimal DiscountValue on OrderDetails.
        /// </summary>
        public int DiscountValue { get; set; } = 0;
        public decimal GrossValueVatIncluded { get; set; }
        /// <summary>
        /// Every new order gets this fixed code unless a caller overwrites it.
        /// </summary>
        public string InvoiceContactCode { get; set; } = "S20000704177";
        public decimal NetValueVatIncluded { get; set; }
        /// <summary>
        /// Null until assigned, and nothing here ties the line totals to the header values.
        /// </summary>
        public List<OrderDetails> OrderDetails { get; set; }
        public int OrderNumber { get; set; }
        public List<OrderPayment> OrderPayments { get; set; }
        public string OrderType { get; set; }

        



        public WorkOrder()
        {
            
        }


    }
}
