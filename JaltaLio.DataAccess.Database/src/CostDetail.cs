/*
 * A plain data holder for one cost breakdown: an integer Id plus five double amounts, with no
 * logic, defaults or checks linking them.
 */
namespace JaltaLio.DataAccess.Database {
    class CostDetail {
        
        public int Id {
            get;
            set;
        }
        
        public double Hours {
            get;
            set;
        }
        
        public double Price {
            get;
            set;
        }
        
        public double Cost {
            get;
            set;
        }
        
        public double Discount {
            get;
            set;
        }
        
        public double FacilityCost {
            get;
            set;
        }
    }
}
