<?php
// Stand-in for the outside PHP ordering API's SOAP/index_privarel_order.php, which takes new orders.
// Takes customer_id and line (the JSON list of Pip_Code/Qty), records the order in stubs/run/orders.log
// and answers SUCCESS; with no customer or no lines it answers FAILED.
$customer = $_GET['customer_id'] ?? '';
$lines = json_decode($_GET['line'] ?? '', true);
if ($customer === '' || !is_array($lines) || count($lines) === 0) {
    echo 'FAILED: no customer or no lines';
    return;
}
$order = json_encode(['customer_id' => $customer, 'line' => $lines]);
file_put_contents(__DIR__ . '/../../run/orders.log', $order . "\n", FILE_APPEND | LOCK_EX);
echo 'SUCCESS';
